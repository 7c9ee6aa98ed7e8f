using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;

namespace insthelp
{
	/*
		Finds the installed Arius application and uninstalls it while a dialog
		is shown.
	*/
	class UninstallController
	{
		/*
			The only constructor for this class.  Looks up the Arius installation,
			either the 32-bit one registered as "Arius_is1" or a 64-bit one
			registered under any other name.
		*/
		public UninstallController()
		{
			// Each query below enumerates this object separately, so the registry is read once per
			// branch of the union.
			InstalledPrograms programs = new InstalledPrograms();

			// The 32-bit branch is listed first, so FirstOrDefault prefers a 32-bit "Arius_is1"
			// entry over any 64-bit one. The result is null when neither matches.
			_progToUninstall = (from prog in programs
									where prog.DisplayName.StartsWith("Arius") &&
										  prog.Publisher.StartsWith("Solrotec") &&
										  prog.RegName == "Arius_is1" &&
										  !prog.Is64Bit
									select prog).Union(
								from prog in programs
									where prog.DisplayName.StartsWith("Arius") &&
										  prog.Publisher.StartsWith("Solrotec") &&
										  prog.RegName != "Arius_is1" &&
										   prog.Is64Bit
									select prog).FirstOrDefault();
		}

		/*
			Run SetupForm.  This is the dialog that will be shown during uninstalls.
		*/
		public void SetupForm()
		{
			// Both calls must come before the form is created. SetCompatibleTextRenderingDefault
			// throws once a window exists.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			SetupForm dialog = new SetupForm();

			Task runUninstallTask = null;

			//	What should we do when we're ready to start the dialog?
			//	Well, we want to run our uninstaller task!
			dialog.Shown += (_, _2) => { runUninstallTask = DoUninstallThenCloseDialog(dialog); };

			// Blocks until the dialog closes, which the continuation triggers after the
			// uninstaller exits.
			Application.Run(dialog);

			// Wait surfaces any exception from the task. It also makes sure the continuation
			// finishes before this method returns.
			if (!ReferenceEquals(runUninstallTask, null))
				runUninstallTask.Wait();
		}

		public bool IsAriusInstalled
		{
			// Null means the constructor's query matched nothing.
			get { return !ReferenceEquals(_progToUninstall, null); }
		}

		/// <summary>
		/// The continuation runs on a pool thread, so Close has to be marshalled to the UI thread
		/// through Invoke.
		/// </summary>
		private Task DoUninstallThenCloseDialog(Form dialog)
		{
			void uninstallApp() { _progToUninstall.Uninstall(); }

			// Run the uninstall as a task so it doesn't hang the UI
			Task runInstaller = Task.Factory.StartNew(uninstallApp);

			// when the uninstaller completes, close the dialog
			return runInstaller.ContinueWith(_ =>
					 dialog.Invoke(new System.Action(() => dialog.Close()))
				   ); // When uninstall completes, shutdown the application
		}

		private ProgramInfo _progToUninstall;
	}

}
