using System.Linq;

namespace insthelp
{
	/*
		Simple class that contains the installation check methods.
	*/
	class InstallCheckController
	{
		/*
			Constructor that instantiates the InstalledPrograms enumerator class in
			an instance variable.
		*/
		public InstallCheckController()
		{
			// Enumeration is lazy, so the registry is read on each check, not here.
			_programs = new InstalledPrograms();
		}

		/*
			The below three check methods look at if the specified Microsoft CPP
			runtimes are installed.  The lookup will find if a display name starts
			with the name to check - which is a very simple check but does work.
		*/
		public bool IsCPP2017Installed() =>
			_programs.FirstOrDefault(p => p.DisplayName.StartsWith("Microsoft Visual C++ 2017 Redistributable (x64)")) != null;

		/// <summary>
		/// Each check is a prefix match on DisplayName, and any matching entry counts. The 2013
		/// check looks for the x86 package, while the 2015 and 2017 checks look for x64.
		/// </summary>
		public bool IsCPP2015Installed() =>
			_programs.FirstOrDefault(p => p.DisplayName.StartsWith("Microsoft Visual C++ 2015 Redistributable (x64)")) != null;

		public bool IsCPP2013Installed() =>
			_programs.FirstOrDefault(p => p.DisplayName.StartsWith("Microsoft Visual C++ 2013 Redistributable (x86)")) != null;

		// instance variables for this class
		private readonly InstalledPrograms _programs;
	}
}
