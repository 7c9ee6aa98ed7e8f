/*
 * Names the two kinds of printing block: text and line breaks.
 */
namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    enum BlockType
    {
        Text,
        LineBreak
    }
}
