using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Prirebex.ViewModel.Interactions;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.CompositeManager;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.Views.Printing.PrintingHelper;
using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Opens a table of the catalogue (an RPToken) in the view of its kind, on the view model of its
    /// model in the segment, as the collections and the composite manager ask (ISupportTokens):
    /// exhibits in ExhibitView, methods, assumptions and reports in MethodView, scalars in
    /// ScalarView, inputs in InputView (an adjustment with its diagonal and cutoff strip; an input
    /// computed by a method in MethodView). A graph id (a table's id plus 1000000000) shows 029's
    /// graph of its table and a view reference its stochastic view, each made as their printing
    /// makes it, so collection cells can hold them too. A graph's toolbar Source opens its table in
    /// its own window, as the table list does.
    /// </summary>
    [Export(typeof(ISupportTokens))]
    public class TableTokenSupport : ISupportTokens
    {
        public bool CanAccept(object segment, Token token)
        {
            if (token is ViewReference view)
                return view.ViewType != null;
            var rpToken = token as RPToken;
            if (rpToken == null)
                return false;
            if (XEngine.IsIDForGraph(rpToken.Id))
                return true;
            switch (XEngine.GetDataObjectType(rpToken.Id))
            {
                case DataObjectType.Triangle:
                case DataObjectType.Exhibit:
                case DataObjectType.Method:
                case DataObjectType.Assumption:
                case DataObjectType.Report:
                case DataObjectType.Scalar:
                    return true;
                default:
                    return false;
            }
        }

        public async Task<Control> GetObjectForToken(object segment, Token token)
        {
            var seg = (Segment)segment;
            if (token is ViewReference reference)
                return (await new PrintStochasticToFileHelper().GetPrintableControl(seg, new PrintingPageStochasticItem(reference.Name,
                    reference.ViewType, reference.Id, reference.DataPath, reference.Name, reference.Tag, reference.IsAggregation), null, 0)).Item1;
            int id = ((RPToken)token).Id;
            if (XEngine.IsIDForGraph(id))
            {
                var graph = new PrintDeterministicToFileHelper().GetPrintableGraphControl(seg,
                    new PrintingPageDeterministicGraphItem(id, token.Name) { GraphType = ((RPToken)token).GraphType }, null);
                if (graph != null)
                    AnswerOpenSource(graph, seg);
                return graph;
            }
            var displaySettings = seg.Owner.Settings.DisplaySettings;
            Control view = null;
            switch (XEngine.GetDataObjectType(id))
            {
                case DataObjectType.Exhibit:
                    view = new ExhibitView { DataContext = new ExhibitViewModel(seg.GetExhibitModel(id)) { DisplaySettings = displaySettings } };
                    break;
                case DataObjectType.Method:
                case DataObjectType.Assumption:
                    view = new MethodView(new MethodViewModel(seg.GetMethodModel(id)) { DisplaySettings = displaySettings });
                    break;
                case DataObjectType.Report:
                    view = new MethodView(new MethodViewModel(seg.GetReportModel(id)) { DisplaySettings = displaySettings });
                    break;
                case DataObjectType.Scalar:
                    view = new ScalarView { DataContext = new ScalarViewModel(seg.GetScalarModel(id)) { DisplaySettings = displaySettings } };
                    break;
                case DataObjectType.Triangle:
                    var input = seg.GetInputModel(id);
                    if (input is IMethodModel method)
                    {
                        view = new MethodView(new MethodViewModel(method) { DisplaySettings = displaySettings });
                    }
                    else if (input is IAdjustmentModel adjustment)
                    {
                        view = new InputView(new AdjustmentViewModel(adjustment) { DisplaySettings = displaySettings }, token.Name)
                        {
                            Extension = new AdjustmentTriangleControl()
                        };
                    }
                    else
                    {
                        view = new InputView(new InputViewModel(input) { DisplaySettings = displaySettings }, token.Name);
                    }
                    break;
            }
            return view;
        }

        /// <summary>
        /// Answers the OpenSourceRequest of the graph's toolbar (its view model is replaced when
        /// the table's rows change) by opening the table in the graph's segment.
        /// </summary>
        private static void AnswerOpenSource(Control graph, Segment seg)
        {
            IInteractionRequest request = null;
            EventHandler<InteractionRequestedEventArgs> open = (sender, args) =>
            {
                var table = ((TableNotification)args.Context).TableRef;
                if (table != null)
                    OpenExternalWindowHelper.OpenExternal(new RPToken(table.Id, table.Name), seg);
                args.Callback?.Invoke();
            };
            Action<object> attach = dataContext =>
            {
                if (request != null)
                    request.Raised -= open;
                request = (dataContext as IGraphControlVM)?.RootToolbar?.OpenSourceRequest;
                if (request != null)
                    request.Raised += open;
            };
            attach(graph.DataContext);
            graph.DataContextChanged += (sender, args) => attach(args.NewValue);
        }
    }
}
