/*
 * Abstract view-model base that gives each instance one LabelProcessor, built on the first read of
 * the LabelProcessor property by the overridable GetLabelProcessor. Subclasses configure it by
 * overriding UpdateLabelProcessor(LabelProcessor), which the parameterless overload calls.
 */
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public abstract class VMThatCanGenerateLabels : VMBase
    {
        #region Constructors
        public VMThatCanGenerateLabels()
        {

        }

        public VMThatCanGenerateLabels(Segment SOwner) : base(SOwner)
        {
        }

        #endregion

        protected void UpdateLabelProcessor() 
        {
            // Reading the property here creates the processor if needed, so the overload gets the
            // cached instance.
            UpdateLabelProcessor(LabelProcessor);
        }

        protected virtual void UpdateLabelProcessor(LabelProcessor proc) 
        {    
            //this base method by design is not updating anything.
       
        }

        //private accessor for the underlying label processor, which is created on first use
        private LabelProcessor _labelProcessor;

        /// <summary>
        /// Called on the first read of LabelProcessor, and called again only if it returned null.
        /// </summary>
        protected virtual LabelProcessor GetLabelProcessor()
        {
            return new LabelProcessor();
        }

        public LabelProcessor LabelProcessor
        {
            get
            {
                if (_labelProcessor == null)
                {
                    _labelProcessor = GetLabelProcessor();
                }
                return _labelProcessor;
            }
        }
    }
}
