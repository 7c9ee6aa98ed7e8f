// Stand-in for Syncfusion's WPF pivot grid (Syncfusion.Windows.Controls.PivotGrid, not served): a
// plain control holding the pivot engine and the layout's rows, columns and calculations.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Syncfusion.PivotAnalysis.Base;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.PivotGrid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.PivotSchemaDesigner")]

namespace Syncfusion.Windows.Controls.PivotGrid
{
    public class PivotGridControl : Control
    {
        public static readonly DependencyProperty PivotEngineProperty = DependencyProperty.Register(
            "PivotEngine", typeof(PivotEngine), typeof(PivotGridControl), new PropertyMetadata(null));

        public PivotEngine PivotEngine
        {
            get { return (PivotEngine)GetValue(PivotEngineProperty); }
            set { SetValue(PivotEngineProperty, value); }
        }

        /// <summary>Whether layout changes wait until they are applied.</summary>
        public bool DeferLayoutUpdate { get; set; }

        public ObservableCollection<PivotItem> PivotRows { get; } = new ObservableCollection<PivotItem>();

        public ObservableCollection<PivotItem> PivotColumns { get; } = new ObservableCollection<PivotItem>();

        public ObservableCollection<PivotComputationInfo> PivotCalculations { get; } = new ObservableCollection<PivotComputationInfo>();
    }
}
