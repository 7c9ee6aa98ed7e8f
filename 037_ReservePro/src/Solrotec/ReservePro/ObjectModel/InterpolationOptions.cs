/*
 * Holds the interpolation settings: exhibit display, use of interpolated factors in methods, label
 * abbreviation, period type and adjustment, and an ordered list of curve-type and input-type
 * selections. Save hands the whole object to XEngine.SetInterpolationOptions. ChangedFrom compares
 * two instances field by field to tell whether any setting differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrotec.ReservePro.Services;
using Prirebex.Model;

namespace Solrotec.ReservePro.ObjectModel
{
    public partial class InterpolationOptions
    {
        #region Properties

        private bool m_displayInterpolatedValues = false;
        private bool m_bUseInterpolatedFactors = false;
        private bool m_bAbbreviateLabels = false;
        private PeriodEnum m_eInterpolatedPeriodType;
        private PeriodAdjustmentEnum m_periodAdjustment;
        /// <summary>
        /// Ordered list whose entries ChangedFrom matches by position, so it must be non-null in
        /// both instances before that comparison runs.
        /// </summary>
        private List<InterpolationSelection> m_listSelections;

        public bool DisplayInterpolationOnExhibits
        {
            get { return m_displayInterpolatedValues; }
            set { m_displayInterpolatedValues = value; }
        }

        public bool UseInterpolatedFactorsInMethods 
        {  
            get { return m_bUseInterpolatedFactors; }
            set { m_bUseInterpolatedFactors = value; }
        }

        public bool AbbreviateLabels
        {
            get { return m_bAbbreviateLabels; }
            set { m_bAbbreviateLabels = value; }
        }

        public PeriodEnum PeriodType
        {
            get { return m_eInterpolatedPeriodType; }
            set { m_eInterpolatedPeriodType = value; }
        }

        public PeriodAdjustmentEnum PeriodAdjustment
        {
            get { return m_periodAdjustment; }
            set { m_periodAdjustment = value; }
        }

        public List<InterpolationSelection> Selections
        {
            get { return m_listSelections; }
            set { m_listSelections = value; }
        }
        #endregion

        public void Save()
        {
            XEngine.SetInterpolationOptions(this);
        }

        /// <summary>
        /// Returns true at the first differing setting, and false only when every scalar setting
        /// and every positional selection pair match.
        /// </summary>
        private bool ChangedFrom(InterpolationOptions other)
        {
            if (this.m_displayInterpolatedValues != other.m_displayInterpolatedValues)
                return true;

            if (this.m_bUseInterpolatedFactors != other.m_bUseInterpolatedFactors)
                return true;

            if (this.m_bAbbreviateLabels != other.m_bAbbreviateLabels)
                return true;

            if (this.m_eInterpolatedPeriodType != other.m_eInterpolatedPeriodType)
                return true;

            if (this.m_periodAdjustment != other.m_periodAdjustment)
                return true;

            // Checking counts first keeps the indexed loop below within both lists; reading Count
            // on a null list throws NullReferenceException.
            if (this.m_listSelections.Count != other.m_listSelections.Count)
                return true;

            // Order matters: selections [A, B] against [B, A] have equal counts, but index 0
            // already differs, so the result is true.
            for (int i = 0; i < this.m_listSelections.Count; ++i)
            {
                InterpolationSelection thisSelection = this.m_listSelections[i];
                InterpolationSelection otherSelection = other.m_listSelections[i];
                // CurveType and InputType are the only two fields of InterpolationSelection, so
                // these checks cover the whole entry.
                if (thisSelection.CurveType != otherSelection.CurveType)
                    return true;

                if (thisSelection.InputType != otherSelection.InputType)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// One curve-type and input-type pair with no equality override, which is why ChangedFrom
    /// compares its properties directly.
    /// </summary>
    public class InterpolationSelection
    {
        CurveTypeEnum m_eCurveType;
        InputTypeEnum m_eInputType;

        public CurveTypeEnum CurveType
        {
            get { return m_eCurveType; }
            set { m_eCurveType = value; }
        }

        public InputTypeEnum InputType
        {
            get { return m_eInputType; }
            set { m_eInputType = value; }
        }
    }
}
