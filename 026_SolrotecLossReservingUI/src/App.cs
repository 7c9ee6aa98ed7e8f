/*
 * Runs the WPF application's startup and shutdown. The static constructor sets the UI language and
 * the logger, and builds the license manager before any instance exists. With a /cert argument the
 * app installs a certificate and exits. Otherwise it shows a splash screen, sets up the culture,
 * working directory and named mutex, and runs the bootstrapper with an open action built from the
 * command line. That action waits on a gate task that completes only after authentication
 * succeeds. Unhandled dispatcher exceptions are reported and the current project is saved to a
 * fixed crash file.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Configuration;
using System.Windows.Shapes;
using Solrotec.LossReserving.UI.ViewModel;
using Line = System.Windows.Shapes.Line;
using CommonServiceLocator;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Markup;
using System.ServiceModel;



using Arius = Belnevan.Client.Common;

using LicenseManager;

using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using System.Threading.Tasks;
using System.Security.AccessControl;

namespace Solrotec.LossReserving.UI
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Named after the application; OnStartup opens an existing one or creates it, and the
		/// static field keeps the reference for the process lifetime.
		/// </summary>
		private static Mutex _Mutex = null;
		private static LicenseManagerImpl _licenseManager;

		private const string ZentaBexWebApiEndpointKey = "ZentaBexWebAPIEndpoint";

		private uint _comRegCookie;

		static App()
		{
			// set the framework property to current CultureInfo
			FrameworkElement.LanguageProperty.OverrideMetadata(
					typeof(FrameworkElement),
					new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

			Logger.Initialize(new LoggerImpl());
			// The license server address comes from the ARIUS_LICENSE_SERVER environment variable,
			// which may be null if unset.
			_licenseManager = new LicenseManagerImpl(new AppDataCertificateStore(Belnevan.Client.Common.Utilities.ConfigurationDir),
				Environment.GetEnvironmentVariable("ARIUS_LICENSE_SERVER")) { AriusVersion = Arius.Version.GetAriusBusinessVersion() };
		}

		public App()
		{
			Environment.SetEnvironmentVariable("ENABLE_XAML_DIAGNOSTICS_SOURCE_INFO", "0");

			var handleError = ConfigurationManager.AppSettings.Get("CustomErrorHandler");
			// The handler is attached unless the CustomErrorHandler setting equals "no" in any
			// case; a missing setting (null) also attaches it.
			if (!string.Equals("no", handleError, StringComparison.InvariantCultureIgnoreCase))
				DispatcherUnhandledException += Current_DispatcherUnhandledException;
		}

		private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			var pc = ServiceLocator.Current.GetInstance<ProjectController>();
			pc.Telemetry?.TrackException(e.Exception);
			pc.Telemetry?.Flush();

			Arius.ErrorHandler.Report("Oops!  Something has gone terribly wrong. :(", e.Exception);

			TrySaveProject();

			// Marking the exception handled keeps the dispatcher running after the report and the
			// save attempt.
			e.Handled = true;
		}

		private void TrySaveProject()
		{
			// Failures are only logged, so a save error inside the crash handler cannot stop it
			// from reaching e.Handled.
			try
			{
				var pc = ServiceLocator.Current.GetInstance<ProjectController>();
				using (var proj = Arius.AriusProject.OpenOrCreate(GetPanicProjectName(), false))
					pc.ProjectVM.SaveProject(proj, true);
			}
			catch (Exception e)
			{
				Arius.ErrorHandler.Log("Cannot save crash project: " + e.ToString(), "TrySaveProject");
			}
		}

		private string GetPanicProjectName()
		{
			// Every crash targets this same file in the configuration directory.
			return System.IO.Path.Combine(Arius.Utilities.ConfigurationDir, "AriusTemp.apj");
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// Needs the exact, case-sensitive "/cert" followed by a path; the app then exits with
			// code 1 whether or not the install succeeded.
			if (e.Args.Length > 1 && string.Equals("/cert", e.Args[0]))
			{
				// a certificate file: the licence manager refuses it and the message says why
				try
				{
					_licenseManager.LoadFile(e.Args[1]);
					MessageBox.Show("Certificate installed.", "Arius", MessageBoxButton.OK);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Arius", MessageBoxButton.OK);
				}
				this.Shutdown(1);
				return;
			}

			// display splash scren
			var splash = new SplashScreen("Assets/arius_splash_2022a.png");
			splash.Show(autoClose: true, topMost: false);

			// set current culture with observable changes
			// this MUST happen before ObjectManager is created
			CultureInfo.CurrentCulture = new ObservableCultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);

			// set secured runtime directory
			Directory.SetCurrentDirectory(Arius.Utilities.GetRunDirectory());

			// OpenExisting throws when no such mutex exists; the empty catch leaves _Mutex null so
			// the next step creates it, not owned by this thread.
			try
			{
				_Mutex = Mutex.OpenExisting(
						Arius.Utilities.ApplicationName,
						MutexRights.FullControl);
			}
			catch (Exception)
			{
			}

			if (_Mutex == null)
			{
				_Mutex = new Mutex(false, Arius.Utilities.ApplicationName);
			}

			base.OnStartup(e);

			VMBase.SetUIDispatcher(Dispatcher);

			var store = new StorageHelper();

			store.InitDocumentsFolder();

			// Completed only after authentication, so the deferred open work cannot start before
			// the user is authenticated; if authentication fails it is never completed.
			var gateTask = new TaskCompletionSource<int>();

			RunBootstrapper(ParseArgs(e.Args, gateTask.Task));

			splash.Close(TimeSpan.FromSeconds(value: 0));

			if (!UI.Views.Actions.AuthenticateAction.Authenticate())
			{
				Shutdown(exitCode: 1);
				return;
			}

			gateTask.SetResult(0);

			var palette_file = System.IO.Path.Combine(Arius.Utilities.GetRunDirectory(true), "ChartPalette.json");
			// The palette file is optional and is stored as raw text.
			if (File.Exists(palette_file))
				ProjectViewModel.ChartPalette = File.ReadAllText(palette_file);

			RegisterComFactories();
		}

		private const string EnterprisePrefix = "/integration/projects/";
		private static int MutexTimeout = 20000;

		/// <summary>
		/// The first "arius:" argument wins. If none parses, the first argument not starting with
		/// "-" is opened as a file. With neither, nothing is opened.
		/// </summary>
		private Action<ProjectController> ParseArgs(string[] args, Task gate)
		{
			Action<Task<ProjectController>> OpenAction = pc => { };

			if (args != null && args.Length > 0)
			{
				OpenAction = GetOpenEnterpriseAction(args.FirstOrDefault(a => a.StartsWith("arius:")))
									?? GetOpenFileAction(args.FirstOrDefault(a => !a.StartsWith("-")))
									?? OpenAction;
			}

			// The enterprise connection step runs even when the open action does nothing.
			return pc =>
			{
				OpenAction(InitializeEnterpriseConnection(pc, gate));
			};
		}

		private Action<Task<ProjectController>> GetOpenEnterpriseAction(string projectUrl)
		{
			if (string.IsNullOrWhiteSpace(projectUrl) || projectUrl.Length <= 6)
				return null;

			projectUrl = projectUrl.Substring(6);

			var idx = projectUrl.IndexOf(EnterprisePrefix, StringComparison.Ordinal);
			if (idx == -1)
				return null;

			try
			{
				var entId = new EnterpriseProjectId(projectUrl.Substring(idx + EnterprisePrefix.Length).Split('/').Select(a => int.Parse(a, CultureInfo.InvariantCulture)));
				SetupEnterpriseUrl(projectUrl, idx);

				// Any failure, including OpenEnterpriseProject returning false, shuts the app down
				// with code 1; a ProjectId of -1 selects the "can't be created" message.
				return async (pcTask) =>
				{
					try
					{
						var pc = await pcTask;
						if (!await pc.OpenEnterpriseProject(entId))
							Shutdown(1);
					}
					catch (UnauthorizedAccessException unex)
					{
						MessageBox.Show(unex.Message, "Arius", MessageBoxButton.OK);
						Shutdown(1);
					}
					catch (Exception ex)
					{
						MessageBox.Show((entId.ProjectId == -1 ? "Project can't be created in the database. " : "The project was not opened from the database: ")
																	+ ex.Message, "Arius", MessageBoxButton.OK);
						Shutdown(1);
					}
				};
			}
			catch
			{
				return null;
			}
		}

		private void SetupEnterpriseUrl(string projectUrl, int idx)
		{
			try
			{
				// In the example above this is "//host"; the scheme is forced to https and Port -1
				// drops any explicit port.
				var serviceUrl = projectUrl.Substring(0, idx);
				if (string.IsNullOrWhiteSpace(serviceUrl))
					return;

				var uriBuilder = new UriBuilder(serviceUrl)
				{
					Port = -1,
					Scheme = "https"
				};

				LicenseService.DataServerOverride = uriBuilder.ToString();
			}
			catch
			{
				// bad, but try to very suppress any problems setting this value
			}
		}

		private Action<Task<ProjectController>> GetOpenFileAction(string fileName)
		{
			if (!string.IsNullOrWhiteSpace(fileName))
				return async (pc) => (await pc).OpenProject(fileName.Trim());

			return null;
		}

		/// <summary>
		/// Connects only when DataServer is set and "Enterprise" is licensed. The external data
		/// manager is initialized whenever DataServer is set, and its errors are swallowed. The
		/// same controller is returned so opening proceeds either way.
		/// </summary>
		private async Task<ProjectController> InitializeEnterpriseConnection(ProjectController pc, Task gate)
		{
			await gate;

			var dataServer = pc.LicenseService.GetValue("DataServer");
			if (!string.IsNullOrWhiteSpace(dataServer) && pc.LicenseService.IsLicensed("Enterprise"))
			{
				pc.EnterpriseConnect(dataServer);
			}

			try
			{
				if (!string.IsNullOrWhiteSpace(dataServer))
				{
					var mgr = ServiceLocator.Current.GetInstance<ViewModel.Model.ExternalDataManager>();
					if (mgr != null)
						await mgr.Initialize();
				}
			}
			catch { }

			return pc;
		}

		#region licensingManager
		public static ILicenseManager LicenseManager { get { return _licenseManager; } }
		#endregion licensingManager

		#region Asynchronous Loading

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (!(bool)e.Result)
				Shutdown(1);
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.Message);
				return;
			}

			var cancelled = e.Cancelled;
		}

		#endregion Asynchronous Loading

		#region bootstrapper

		private void RunBootstrapper(Action<ProjectController> openAction)
		{
			var bootstrapper = new NovusBootstrapper(openAction);
			bootstrapper.Run();
		}

		#endregion bootstrapper 

		protected override void OnExit(ExitEventArgs e)
		{
			// Clears the object manager before the COM factory teardown.
			ViewModel.ObjectManager.Instance.ClearAll();

			UnregisterComFactories();
		}

		private void RegisterComFactories()
		{
		}

		private void UnregisterComFactories()
		{
		}

	}
}
