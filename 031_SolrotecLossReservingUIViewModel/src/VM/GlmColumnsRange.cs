namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The selected columns (periods) of a GLM residual graph, from StartIndex to EndIndex.
    /// </summary>
    public class GlmColumnsRange
    {
        public GlmColumnsRange(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public int StartIndex { get; }

        public int EndIndex { get; }

        /// <summary>A range is valid when it starts at a period and does not run backwards.</summary>
        public bool IsValid => StartIndex >= 1 && EndIndex >= StartIndex;
    }
}
