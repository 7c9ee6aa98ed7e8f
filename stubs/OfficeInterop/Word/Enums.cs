// Stand-in for Microsoft.Office.Interop.Word's enums (Word can't be had here): only the members the
// project names.
namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocumentDefault }

    public enum WdSaveOptions { wdDoNotSaveChanges }

    public enum WdInlineShapeType { wdInlineShapePicture }

    public enum WdColor { wdColorGray125 }

    public enum WdFindWrap { wdFindContinue }

    public enum WdReplace { wdReplaceAll }

    public enum WdViewType { wdNormalView }
}
