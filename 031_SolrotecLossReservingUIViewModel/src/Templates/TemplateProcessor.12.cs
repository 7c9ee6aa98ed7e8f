using Arius.Client.Common.DataModel;
using Prirebex.Model;
using Prirebex.Model.AppData;
using Prirebex.Model.Interface;
using Prirebex.Model.Misc;
using Prirebex.Model.ReservePro;
using Arius.SecurityModelLibrary;
using ArtW;
using LicenseManager.DataModel;
using Solrotec.LossReserving.IRVM;
using Solrotec.LossReserving.IRVM.CondensedTriangles;
using Solrotec.LossReserving.IRVM.IO;
using Solrotec.LossReserving.IRVM.IO.Client;
using Solrotec.LossReserving.IRVM.IO.Responses;
using Solrotec.LossReserving.IRVM.Methods;
using Solrotec.LossReserving.UI.Common.Data;
using Solrotec.LossReserving.UI.Common.Utilities;
using Solrotec.LossReserving.UI.Infrastructure.EventAggregation;
using Solrotec.LossReserving.UI.Infrastructure.EventAggregation.Events.Application.Entry;
using Solrotec.LossReserving.UI.Model.Services;
using Solrotec.LossReserving.UI.Model.Utilities;
using Solrotec.LossReserving.UI.View.MonitorWindow;
using Solrotec.LossReserving.UI.View.MonitorWindow.Entry;
using Solrotec.LossReserving.UI.View.MonitorWindow.Utilities;
using Solrotec.LossReserving.UI.ViewModel.MonitorWindow.Export.Queue;
using Solrotec.LossReserving.UI.ViewModel.MonitorWindow.Report.Queue;
using Solrotec.LossReserving.UI.ViewModel.MonitorWindow.Table.Queue;
using Solrotec.LossReserving.UI.ViewModel.MonitorWindow.Tasks;
using Solrotec.LossReserving.UI.ViewModel.MonitorWindow.Utilities;
using Solrotec.LossReserving.UI.ViewModel.RegionManager;
using Solrotec.LossReserving.UI.ViewModel.RegionManager.Parameters;
using Solrotec.LossReserving.UI.ViewModel.RegionManager.RegionEntry;
using Solrotec.LossReserving.UI.ViewModel.Templates.TemplateApply;
using Solrotec.LossReserving.UI.ViewModel.Tools;
using Solrotec.LossReserving.UI.ViewModel.Tools.Certification;
using Solrotec.LossReserving.UI.ViewModel.Tools.Utilities;
using Microsoft.CSharp.RuntimeBinder;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.Utilities;
using reflection = System.Reflection;
using runtime = System.Runtime;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
    }
}
