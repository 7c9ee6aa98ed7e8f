/*
 * Holds the GLM model options for a segment: intercept use, response distribution, link function,
 * process variance, the parameter string and the tail string. The UseIntercept and GlmString
 * setters both call DoUseIntercept, which keeps an "I " prefix on the parameter string exactly
 * when the intercept is on. Validation reports an error for the GLM assumptions service when the
 * string is empty and the intercept is off. Resize brings the options back to the string "I".
 */
using System;
using Solrotec.LossReserving.UI.ViewModel.Validation;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GLMOptions : Triangle, ISpecialSerializer
    {

        /// <summary>
        /// This is the intercept token, including its trailing space, that marks the start of the
        /// parameter string.
        /// </summary>
        private static readonly string InterceptString = "I ";

        private string _glmString;

        private bool _useIntercept;

        private string _glmTailParameterizationString = "";

        public GLMOptions(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // The field starts false, so this assignment fires the setter; with an empty
            // GlmString, DoUseIntercept produces "I".
            UseIntercept = true;
            DistOfResponse = "Poisson";

            DistOfLinkFunc = "Log-Link";
            EnableProcVar = true;
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Options; }
        }

        public bool UseIntercept
        {
            get
            {
                return _useIntercept;
            }
            set
            {
                if (_useIntercept != value)
                {
                    _useIntercept = value;
                    RaisePropertyChanged(nameof(UseIntercept));
                    // Changing GlmString from here re-enters its setter, but the second
                    // DoUseIntercept call finds the string already in the required form and stops.
                    DoUseIntercept();
                }
            }
        }

        /// <summary>
        /// DistOfResponse, DistOfLinkFunc and EnableProcVar are plain properties and raise no
        /// change notification.
        /// </summary>
        public string DistOfResponse { get; set; }

        public string DistOfLinkFunc { get; set; }

        public bool EnableProcVar { get; set; }


        public string GlmString
        {
            get { return _glmString ?? string.Empty; }
            set
            {
                if (_glmString != value)
                {
                    _glmString = value;
                    DoUseIntercept();
                    RaisePropertyChanged(nameof(GlmString));
                }
            }
        }

        public string GlmTailParameterizationString
        {
            get { return _glmTailParameterizationString ?? string.Empty; }
            set
            {
                if (_glmTailParameterizationString != value)
                {
                    _glmTailParameterizationString = value;
                    RaisePropertyChanged(nameof(GlmTailParameterizationString));
                }
            }
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => UseIntercept);
            serializer.Serialize(() => DistOfResponse);
            serializer.Serialize(() => DistOfLinkFunc);

            // The stored link function is read and then replaced, so every loaded project uses
            // Log-Link.
            if (isLoading)
                DistOfLinkFunc = "Log-Link";

            serializer.Serialize(() => EnableProcVar);
            // GlmString loads after UseIntercept, so the stored string replaces any prefix change
            // made when UseIntercept was loaded, and then it passes through DoUseIntercept again.
            serializer.Serialize(() => GlmString);
            serializer.Serialize(() => GlmTailParameterizationString);
        }

        private void DoUseIntercept()
        {
            // A space is appended so that a bare "I" also matches the prefix. For example, with
            // the intercept on, "A B" becomes "I A B"; with it off, "I A B" becomes "A B" and "I"
            // becomes empty.
            var glmString = GlmString + " ";
            if (!glmString.StartsWith(InterceptString) && UseIntercept)
            {
                GlmString = (InterceptString + GlmString).Trim();
            }
            else if (glmString.StartsWith(InterceptString) && !UseIntercept)
            {
                GlmString = glmString.Substring(InterceptString.Length).Trim();
            }
        }

        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool IsValid = true;

            // A null service list is treated as valid, and so is an empty one, because the loop
            // below never runs.
            if (ForServiceType == null)
                return IsValid;

            var IdealSet = new[] { DataValidation.ModelExecutionTypes.GLM_Model_Assumptions };

            if (string.IsNullOrEmpty(GlmString) && !UseIntercept) 
            {
                // One validation item is added for each matching entry, so a service type listed
                // twice reports twice.
                foreach (var svcType in ForServiceType)
                {
                    if (IdealSet.Contains(svcType))
                    {
                        VMBase.Validation.AddItem(VMBase.Validation.FullNameMap[svcType], SegmentOwner.Name,
                            "", "No parameters specified. Please check ‘Use Intercept’ option to initialize GLM.", this, -1);
                        IsValid = false;
                    }
                }
            }

            return IsValid;
        }

        public override bool Resize()
        {
            // Clearing the string with the intercept on restores "I" at once. If the intercept was
            // off, switching it on produces "I" as well.
            GlmString = string.Empty;
            UseIntercept = true;
            return base.Resize();
        }

        public string GetDistOfLinkFuncForMatlab()
        {
            // "Canonical" is returned regardless of DistOfLinkFunc.
            return "Canonical";
        }
    }
}
