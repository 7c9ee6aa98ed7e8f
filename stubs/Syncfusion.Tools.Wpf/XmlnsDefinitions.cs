// Stand-in for Syncfusion.Tools.Wpf (not served): maps the Syncfusion XAML namespace URI to the
// Tools controls, as the real assembly does.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]
