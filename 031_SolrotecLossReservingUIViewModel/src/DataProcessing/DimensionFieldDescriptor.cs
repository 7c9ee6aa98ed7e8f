/*
 * Pairs a dimension name with the position of its field.
 */
namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal class DimensionFieldDescriptor
    {
        public string DimensionName { get; set; }
        public int FieldIndex { get; set; }
    }
}
