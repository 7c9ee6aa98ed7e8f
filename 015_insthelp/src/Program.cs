using System;
using System.Windows.Forms;

namespace insthelp
{
	/*
			Main program for uninstaller for Arius.

			Note that this app can do a few things and is not just for uninstalling!

			There are command line options that can be passed in:
			  /c checks whether Arius is installed and returns 1 if
				installed or 0 if not installed.
			  /c_cpp<year> is a lookup for a Microsoft CPP runtime (2013, 2015
				or 2017), with the same exit codes.
			Without an option, Arius is uninstalled if it is installed.
	 */

	internal static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment for the dialog.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
			// Only args[0] is examined, and any further arguments are ignored. Exit code 1 means
			// installed and 0 means not found.
			if (args.Length > 0 && args[0] == "/c_cpp2015")
			{
				var controller = new InstallCheckController();
				return (controller.IsCPP2015Installed()) ? 1 : 0;
			}

			if (args.Length > 0 && args[0] == "/c_cpp2017")
			{
				var controller = new InstallCheckController();
				return (controller.IsCPP2017Installed()) ? 1 : 0;
			}

			if (args.Length > 0 && args[0] == "/c_cpp2013")
			{
				var controller = new InstallCheckController();
				return (controller.IsCPP2013Installed()) ? 1 : 0;
			}

			if (args.Length > 0 && args[0] == "/c")
			{
				UninstallController controller = new UninstallController();

				return (controller.IsAriusInstalled) ? 1 : 0;
			}

			// This runs with no arguments or with any unrecognised switch.
			UninstallController uninstallController = new UninstallController();

			// if Arius is installed, go ahead and uninstall it
			// otherwise, do nothing
			if (uninstallController.IsAriusInstalled)
				uninstallController.SetupForm();

			// The result is 0 whether or not an uninstall ran.
			return 0;
		}
	}
}
