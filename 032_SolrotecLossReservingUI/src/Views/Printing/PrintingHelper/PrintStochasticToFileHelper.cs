using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    public class PrintStochasticToFileHelper : IPrintToFileHelper
    {
        /// <summary>
        /// Method to get a printable user control and perform any changes to the control before printing.
        /// </summary>
        /// <param name="segment">Segment that will be printed.</param>
        /// <param name="item">Page item template to make the control related to the printable item.</param>
        /// <param name="printingToFileService">Printing-to-file service that gets the control. </param>
        /// <param name="passNum">Current print pass number</param>
        /// <returns>A printable control and if should continue to the next pass.</returns>
        public Task<Tuple<UserControl, bool>> GetPrintableControl(Segment segment, PrintingPageItem item,
            IPrintToFileService printingToFileService, int passNum)
        {
            if (!(item is PrintingPageStochasticItem template))
            {
                return null;
            }

            Binding dataSourceBinding = new Binding
            {
                Source = segment,
                Path = new PropertyPath(template.DataPath)
            };

            Node content = new Node
            {
                DataSource = segment,
                Title = template.Name
            };

            // The binding replaces the DataSource set in the initializer with the value at
            // template.DataPath on the segment. The branches below read that bound value.
            BindingOperations.SetBinding(content, Node.DataSourceProperty, dataSourceBinding);

            // Creates a new graph control from the template's type on every call, so controls are
            // never shared between printed items.
            Control graph = FactoryBuilder.Generate<System.Func<Control>>(template.Type).Invoke();

            // Set the data source control in a special way
            if (template.Type.Name == "PrintingHeteroView")
            {
                // The hetero view shows only the Hetero part of a residual data set. For any other
                // data source its DataContext is left unset.
                if (content.DataSource is IResidualGraphDataSet source)
                {
                    graph.DataContext = source.Hetero;
                }
            }
            else
            {
                graph.DataContext = content.DataSource;
            }

            // Special stuff for the normality plots
            if (template.Type.Name == "PrintingNormPlot")
            {
                if (graph is ISetHetero heteroControl)
                {
                    // Normality plots are always printed with the "After" series.
                    heteroControl.SetHetero("After");
                }
            }

            graph.Tag = template.Tag;

            // Stochastic items never need another pass, so the flag is always true.
            return Task.FromResult(Tuple.Create(graph as UserControl, true));
        }

        /// <summary>
        /// Method to wrap the control in is usually necessary cases.
        /// </summary>
        /// <param name="control">Printing console.</param>
        /// <returns>The measured and arranged wrapper holding the control.</returns>
        public ContentControl WrapPrintableControl(UserControl control)
        {
            ContentControl consoleWrapper = new ContentControl
            {
                Content = control
            };

            // prepare control
            consoleWrapper.Measure(_baseSize);
            // Measuring with infinite space lets the control take its natural size. It is then
            // arranged at the origin at exactly that size.
            consoleWrapper.Arrange(new Rect(_basePoint, consoleWrapper.DesiredSize));
            consoleWrapper.UpdateLayout();

            return consoleWrapper;
        }

        /// <summary>
        /// Method to wrap the control in a window as in the case for a native chart rendering
        /// </summary>
        /// <param name="control">Printing console.</param>
        /// <returns>The window holding the control.</returns>
        public Window WrapPrintableControlInAWindow(UserControl control)
        {
            // A position of int.MinValue and no taskbar entry keep the window out of sight while
            // it renders. The fixed 640x320 size gives charts a definite area.
            Window wrapWindow = new Window
                                {
                                    Left = int.MinValue, 
                                    Top = int.MinValue,
                                    ShowInTaskbar = false,
                                    Content = control,
                                    Width = 640,
                                    Height = 320
                                };

            return wrapWindow;
        }


        public string GetTitle(Segment segment, PrintingPageItem item, ContentControl control)
        {
            return item.Title;
        }

        private readonly Point _basePoint = new Point(0, 0);
        private readonly Size _baseSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
    }
}
