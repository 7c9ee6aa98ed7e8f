using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;

namespace Solrotec.ReservePro.ObjectModel
{
    public enum PeriodAdjustmentEnum
    {
        Full = 0,
        Partial = 1
    }

    /// <summary>
    /// Curve fitted through the factors to interpolate them; Undefined when a saved name is not
    /// known.
    /// </summary>
    public enum CurveTypeEnum
    {
        Undefined = 0,
        Linear = 1,
        LogLinear = 2,
        Logarithmic = 3
    }

    /// <summary>
    /// What the interpolation curve is fitted to.
    /// </summary>
    public enum InputTypeEnum
    {
        Undefined = 0,
        UsingFactors = 1,
        IncurredLoss = 2
    }

    public partial class InterpolationOptions
    {
        /// <summary>
        /// The options stored in the project: flags, period type and adjustment, and one
        /// (curve, input) pair per selection.
        /// </summary>
        internal static unsafe InterpolationOptions Load(RPHandle hProject)
        {
            bool display;
            bool useInMethods;
            bool abbreviate;
            int periodType;
            int periodAdjustment;
            var selections = Module1.RPGetInterpolationOptions(hProject, out display, out useInMethods, out abbreviate, out periodType, out periodAdjustment);
            return new InterpolationOptions
            {
                m_displayInterpolatedValues = display,
                m_bUseInterpolatedFactors = useInMethods,
                m_bAbbreviateLabels = abbreviate,
                m_eInterpolatedPeriodType = (PeriodEnum)periodType,
                m_periodAdjustment = (PeriodAdjustmentEnum)periodAdjustment,
                m_listSelections = selections.Select(s => new InterpolationSelection { CurveType = (CurveTypeEnum)s[0], InputType = (InputTypeEnum)s[1] }).ToList(),
            };
        }

        /// <summary>
        /// Stores the options in the project, unless they equal what it already holds.
        /// </summary>
        internal unsafe void InternalSave(RPHandle hProject)
        {
            if (!ChangedFrom(Load(hProject)))
            {
                return;
            }
            var selections = (m_listSelections ?? new List<InterpolationSelection>()).Select(s => new[] { (int)s.CurveType, (int)s.InputType }).ToList();
            Module1.RPSetInterpolationOptions(hProject, m_displayInterpolatedValues, m_bUseInterpolatedFactors, m_bAbbreviateLabels, (int)m_eInterpolatedPeriodType, (int)m_periodAdjustment, selections);
        }
    }
}
