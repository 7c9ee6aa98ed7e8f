using System.Dynamic;
using Prirebex.Model;
using Prirebex.Model.Internals;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using ZentaBex.DesktopIntegration.Dtos;
using CommonNet.Library;
using LicenseManager;
using LicenseManager.Interface;
using Solrotec.Data.DQSharp;
using Solrotec.LicenseManager;
using Solrotec.LicenseManager.DQSharp;
using Solrotec.LossReserving;
using Solrotec.LossReserving.Dto;
using Solrotec.LossReserving.Dto.Common;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.Services.RuleEngine;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        /// <summary>
        /// Signature for handlers raised once a project has finished loading; it takes no
        /// arguments, so a handler reads any loaded state from the view-model itself rather than
        /// from the notification.
        /// </summary>
        public delegate void ProjectLoadedHandler();
    }
}
