using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace insthelp
{
	/*
		An enumerator class that iterates over the registry to pull back information
		about each program installed on the system, looking in both the 32-bit and
		the 64-bit view of HKEY_LOCAL_MACHINE.
	*/
	public class InstalledPrograms : IEnumerable<ProgramInfo>
	{
		/*
			Interface implementation for IEnumerable, both forwarding to the
			iterator below.
		*/
		public IEnumerator<ProgramInfo> GetEnumerator() => Get().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => Get().GetEnumerator();

		/*
			The main iterator implementation that kicks out ProgramInfo for the calling
			foreach.  This is setup to iterate over the correct registry values.
		*/
		private IEnumerable<ProgramInfo> Get()
		{
			// Installed applications have their uninstall details stored under this key
			const string productsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

			// 32-bit entries are yielded before 64-bit ones, so callers using FirstOrDefault see
			// the 32-bit view first.
			foreach (ProgramInfo p in OpenSubKey(HKLM32, productsKey, false))
				yield return p;

			foreach (ProgramInfo p in OpenSubKey(HKLM64, productsKey, true))
				yield return p;
		}

		/*
			Iterator that stuffs results from openSubKey into a ProgramInfo object.
			This is the real iterator that is Yield'ing these info objects out.
		*/
		private IEnumerable<ProgramInfo> OpenSubKey(RegistryKey key, string subkey, bool is64Bit)
		{
			// Open the key in using so it will be automatically cleaned up
			using (RegistryKey unistkey = key.OpenSubKey(subkey))
			{
				// Without the Uninstall key there is nothing installed to report.
				if (unistkey == null)
					yield break;

				// Loop over each subkey and get the properties
				foreach (var keyname in unistkey.GetSubKeyNames())
				{
					// Each subkey becomes a ProgramInfo even when it has no DisplayName.
					RegistryKey progkey = unistkey.OpenSubKey(keyname);

					yield return CreateProgramInfo(keyname, progkey, is64Bit);
				}
			}
		}

		/*
			Pulls the ProgramInfo data out of the registry key that we have
		*/
		private ProgramInfo CreateProgramInfo(string keyname, RegistryKey progkey, bool is64Bit) =>
					new ProgramInfo
					{
						RegName = keyname,
						DisplayName = GetStringValue(progkey, "DisplayName"),
						Publisher = GetStringValue(progkey, "Publisher"),
						UninstallString = GetStringValue(progkey, "UninstallString"),
						QuietUninstallString = GetStringValue(progkey, "QuietUninstallString"),
						ProgramKey = progkey.Name,
						Is64Bit = is64Bit
					};

		// The 32-bit and 64-bit views of the local machine registry.
		private RegistryKey HKLM32 => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
		/// <summary>
		/// Each access opens a new base key handle.
		/// </summary>
		private RegistryKey HKLM64 => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

		/*
			Reads a value from the registry key as a string, or an empty string
			if the value is missing.
		*/
		private string GetStringValue(RegistryKey key, string valueName)
		{
			var val = key.GetValue(valueName);

			// Missing values become empty strings, so StartsWith and IsNullOrEmpty in callers
			// never see null.
			return (val != null) ? val.ToString() : string.Empty;
		}
	}

	/*
		Container for holding values we get from the registry.  It's just a standard
		class with public properties
	*/
	public class ProgramInfo
	{
		public string RegName { get; set; }
		public string DisplayName { get; set; }
		public string Publisher { get; set; }   // This is important since we make use of this property in the Controller
		public string ProgramKey { get; set; }
		public string UninstallString { get; set; }
		public string QuietUninstallString { get; set; }
		public bool Is64Bit { get; set; }

		public void Uninstall()
		{
			System.Diagnostics.Process p;

			// The quiet string is run as-is. Otherwise the regular string is rewritten into an
			// msiexec-style silent removal.
			if (string.IsNullOrEmpty(QuietUninstallString))
			{
				var (prog, args) = GetProgNameAndArguments(UninstallString);
				// For example, "MsiExec.exe /I{GUID}" starts "MsiExec.exe" with "/X{GUID} /q".
				var realargs = args.Replace("/I", "/X") + " /q";
				p = System.Diagnostics.Process.Start(prog, realargs);
			}
			else
			{
				var (prog, args) = GetProgNameAndArguments(QuietUninstallString);
				p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(prog, args) { UseShellExecute = false });
			}

			// Process.Start can return null. When it does, there is nothing to wait on.
			if (p != null)
				p.WaitForExit();

		}

		private static (string prog, string args) GetProgNameAndArguments(string str)
		{
			// split arguments by spaces, but ignore spaces in quoted strings
			System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex("\"([^\"]+)\"|(\\S+)");
			string[] tokens = exp.Matches(str).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();

			// At least one token is required, so an empty or blank string throws here.
			return (tokens[0], string.Join(" ", tokens.Skip(1).ToArray()));
		}
	}
}
