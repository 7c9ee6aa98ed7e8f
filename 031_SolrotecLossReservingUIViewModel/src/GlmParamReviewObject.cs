/*
 * Shows the GLM paid-loss coefficients next to a parameter list parsed from the owning segment's
 * GLM string. Coefficients come from a results matrix and are split into three columns plus a
 * fourth one, then serialized and cleared as two members. The parameter and applies-to columns are
 * parsed lazily on first read. That parse subscribes to the model options, so a later GlmString
 * change notification reparses, drops the old coefficients and signals that all properties
 * changed. DeleteParams edits that string by position.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System.Text.RegularExpressions;
    using System.ComponentModel;
    using System.Linq;
    using SyvaLio;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.Text;
    using Belnevan.Client.Common;

    public class GlmParamReviewObject : Table
    {
        public GlmParamReviewObject(Segment segment) : base(segment, t => { })
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// Splits one term into its parameter name and range: for "dev_x_1:3,5:6" group 1 is "dev"
        /// and group 2 is "1:3,5:6". The name needs at least two characters before the first
        /// underscore, and one underscore-free part must sit between it and the range.
        /// </summary>
        private static readonly Regex glmStrRegex = new Regex(@"^(\w[^_]+)_[^_]+_(\d+:\d+(,\d+:\d+)?)$", RegexOptions.Compiled);

        private string[] _paramColumn;
        private string[] _appliesToColumn;
        /// <summary>
        /// Set once the handler is on the model options; it tells later parses, which follow a
        /// string change, to clear the coefficients.
        /// </summary>
        private bool _isAttached;

        public string[] ParamColumn
        {
            get
            {
                // Parsing also fills AppliesToColumn, so whichever column is read first triggers
                // the parse for both.
                if (_paramColumn == null)
                {
                    ParseGlmString();
                }
                return _paramColumn;
            }
        }
        public string[] AppliesToColumn
        {
            get
            {
                if (_appliesToColumn == null)
                {
                    ParseGlmString();
                }
                return _appliesToColumn;
            }
        }

        public double[,] CoefficientsPart1 { get; set; }
        public double[] CoefficientsPart2 { get; set; }

        protected override string InternalTitle
        {
            get
            {
                return "GLM Parameter Review - Paid Loss";
            }
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmCoefficients";
            if (KVPInfo.ContainsKey(key))
            {
                // The key is the segment prefix plus a fixed name, with no map-name lookup.
                SetCoefficents(KVPInfo[key].DoubleMatrixFromString());
            }
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => CoefficientsPart1);
            serializer.Serialize(() => CoefficientsPart2);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            CoefficientsPart1 = null;
            CoefficientsPart2 = null;
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public void DeleteParams(int start, int end)
        {
            var alias = SegmentOwner.GLM.ModelOptions.GlmString.Split(' ') ?? new string[] { };
            var str = new StringBuilder();
            bool includesIntercept = false;
            if (start == 0)
            {
                start = 1;
            }
            if (end == 0)
            {
                end = alias.Length;
            }
            for (int i = 1; i <= alias.Length; i++)
            {
                if (i < start || i > end)
                {
                    str.Append(alias[i - 1]);
                    str.Append(" ");
                }
                else
                {
                    // Only a term that is exactly "I" counts as the intercept here, while
                    // ParseGlmString treats any term starting with "I" as one.
                    if (alias[i - 1] == "I")
                        includesIntercept = true;
                }
            }
            // If the options raise PropertyChanged for GlmString, the subscription made during
            // parsing reparses the columns and drops the coefficients.
            SegmentOwner.GLM.ModelOptions.GlmString = str.ToString().Trim();
            if (includesIntercept)
                SegmentOwner.GLM.ModelOptions.UseIntercept = false;
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Param_Review; }
        }

        /// <summary>
        /// Copies the first three columns of each row into CoefficientsPart1 and the fourth into
        /// CoefficientsPart2. The input needs at least four columns, and any further ones are
        /// ignored.
        /// </summary>
        private void SetCoefficents(double[,] c)
        {
            var numRows = c.GetLength(0);
            CoefficientsPart1 = new double[numRows, 3];
            CoefficientsPart2 = new double[numRows];
            for (var row = 0; row < numRows; row++)
            {
                CoefficientsPart1[row, 0] = c[row, 0];
                CoefficientsPart1[row, 1] = c[row, 1];
                CoefficientsPart1[row, 2] = c[row, 2];
                CoefficientsPart2[row] = c[row, 3];
            }
        }
        private void ParseGlmString()
        {
            var param = new List<string>();
            var appliesTo = new List<string>();
            // A missing segment, GLM, options or string yields empty columns rather than an
            // exception.
            foreach (var alias in SegmentOwner?.GLM?.ModelOptions?.GlmString?.Split(' ') ?? new string[] { })
            {
                if (alias.StartsWith("I"))
                {
                    param.Add("I");
                    appliesTo.Add("All");
                }
                else
                {
                    // Terms that are neither intercepts nor regex matches are dropped, so column
                    // rows need not line up one-to-one with the terms in the string.
                    var m = glmStrRegex.Match(alias);
                    if (m.Success)
                    {
                        param.Add(m.Groups[1].Value);
                        appliesTo.Add(m.Groups[2].Value);
                    }
                }
            }
            _paramColumn = param.ToArray();
            _appliesToColumn = appliesTo.ToArray();
            // On the first parse nothing is attached yet, so loaded coefficients survive; parses
            // triggered by a later string change clear them.
            if (_isAttached)
            {
                CoefficientsPart1 = null;
                CoefficientsPart2 = null;
            }
            AttachToGlmString();
            // An empty property name signals that all properties changed, refreshing the columns
            // and coefficients at once.
            RaisePropertyChanged(string.Empty);
            RaisePropertyChanged(string.Empty);
        }
        private void AttachToGlmString()
        {
            // Guards against subscribing twice; if the options are not available yet it stays
            // unattached and the next parse tries again.
            if (!_isAttached)
            {
                var options = SegmentOwner?.GLM?.ModelOptions;
                if (options != null)
                {
                    options.PropertyChanged += Options_PropertyChanged;
                    _isAttached = true;
                }
            }
        }

        private void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GLMOptions.GlmString))
            {
                ParseGlmString();
            }
        }
    }
}
