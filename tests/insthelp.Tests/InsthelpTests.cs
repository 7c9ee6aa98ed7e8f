/*
 * Starts insthelp.exe in a separate mono process against a registry tree written as XML files in a
 * per-test folder, then asserts on its exit code or on the command it ran. AddProgram writes one
 * Uninstall subkey. Run launches the process with MONO_REGISTRY_PATH set and DISPLAY set or
 * removed, and waits up to a minute. The check modes are expected to exit 1 only when a matching
 * program is listed. The run without arguments needs an X display, which a private Xvfb server
 * provides.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace insthelp.Tests
{
	/// <summary>
	/// Runs insthelp.exe from its start under Mono against an emulated registry: MONO_REGISTRY_PATH
	/// points at a temporary folder holding HKLM as LocalMachine/&lt;lower-case key path&gt;/values.xml
	/// (Mono lower-cases key names and keeps one tree for both registry views).
	/// </summary>
	public sealed class InsthelpTests : IDisposable
	{
		private const string UninstallKey = "LocalMachine/software/microsoft/windows/currentversion/uninstall";
		private static readonly string Exe = Path.Combine(Path.GetDirectoryName(typeof(InsthelpTests).Assembly.Location), "insthelp.exe");
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "insthelp-" + Guid.NewGuid().ToString("N"));

		public void Dispose() => Directory.Delete(_dir, true);

		private void AddProgram(string regName, params string[] namesAndValues)
		{
			var key = Directory.CreateDirectory(Path.Combine(_dir, "registry", UninstallKey, regName.ToLowerInvariant()));
			// namesAndValues is read in pairs, name then value, and each pair is stored as a
			// string value; because the count is halved, an odd trailing entry is dropped.
			var values = new XElement("values", Enumerable.Range(0, namesAndValues.Length / 2).Select(i =>
				new XElement("value", new XAttribute("name", namesAndValues[2 * i]), new XAttribute("type", "string"), namesAndValues[2 * i + 1])));
			File.WriteAllText(Path.Combine(key.FullName, "values.xml"), values.ToString());
		}

		private int Run(string display, params string[] args)
		{
			// The arguments are joined by spaces without quoting, so each one must be free of
			// spaces.
			var start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_dir, "registry");
			// Without a display, DISPLAY is removed so that the child process does not inherit one
			// from the test runner.
			if (display != null)
				start.EnvironmentVariables["DISPLAY"] = display;
			else
				start.EnvironmentVariables.Remove("DISPLAY");
			using (var p = Process.Start(start))
			{
				// After 60 seconds the process is killed and the test fails with a timeout instead
				// of hanging.
				if (!p.WaitForExit(60000))
				{
					p.Kill();
					throw new TimeoutException("insthelp.exe did not exit");
				}
				return p.ExitCode;
			}
		}

		[Theory]
		[InlineData("/c", "Arius_is1", "Arius 10", "Solrotec Ltd", 1)]
		[InlineData("/c", "Arius_is1", "Arius 10", "Other Ltd", 0)]                     // publisher must be Solrotec
		[InlineData("/c", null, null, null, 0)]                                          // no Uninstall key at all
		[InlineData("/c_cpp2013", "{vc13}", "Microsoft Visual C++ 2013 Redistributable (x86) - 12.0.40660", "", 1)]
		[InlineData("/c_cpp2013", "{vc13}", "Microsoft Visual C++ 2013 Redistributable (x64) - 12.0.40660", "", 0)]
		[InlineData("/c_cpp2013", null, null, null, 0)]
		[InlineData("/c_cpp2015", "{vc15}", "Microsoft Visual C++ 2015 Redistributable (x64) - 14.0.24215", "", 1)]
		[InlineData("/c_cpp2015", "{vc15}", "Microsoft Visual C++ 2017 Redistributable (x64) - 14.16.27033", "", 0)]
		[InlineData("/c_cpp2015", null, null, null, 0)]
		[InlineData("/c_cpp2017", "{vc17}", "Microsoft Visual C++ 2017 Redistributable (x64) - 14.16.27033", "", 1)]
		[InlineData("/c_cpp2017", "{vc17}", "Microsoft Visual C++ 2015 Redistributable (x64) - 14.0.24215", "", 0)]
		[InlineData("/c_cpp2017", null, null, null, 0)]
		public void CheckModesExitOneWhenInstalled(string mode, string regName, string displayName, string publisher, int expected)
		{
			Directory.CreateDirectory(Path.Combine(_dir, "registry"));
			if (regName != null)
			{
				// A subkey with no values sits next to the real one, so each case also shows that
				// an entry without a DisplayName is passed over.
				AddProgram("{no display name}");
				AddProgram(regName, "DisplayName", displayName, "Publisher", publisher);
			}

			Assert.Equal(expected, Run(null, mode));
		}

		[Theory]
		[InlineData("QuietUninstallString", "-c \"echo $0 > '{0}'\" quiet", "Solrotec Ltd", "quiet")]
		[InlineData("UninstallString", "-c \"echo $0 $1 > '{0}'\" /I{{GUID}}", "Solrotec Ltd", "/X{GUID} /q")]  // msiexec-style: /I becomes /X, quiet
		[InlineData("QuietUninstallString", "-c \"echo $0 > '{0}'\" quiet", "Other Ltd", null)]                 // not installed: nothing runs
		public async Task WithoutArgumentsTheStoredUninstallRunsBehindTheDialog(string valueName, string command, string publisher, string expected)
		{
			var marker = Path.Combine(_dir, "uninstalled.txt");
			// The stored command runs /bin/sh, whose echo writes the arguments it received to the
			// marker, so the marker shows the command line that was run. For example, "quiet"
			// comes from the quiet string, and "/X{GUID} /q" comes from the "/I{GUID}" uninstall
			// string; string.Format turns {{GUID}} into {GUID}.
			AddProgram("Arius_is1", "DisplayName", "Arius 10", "Publisher", publisher, valueName, "/bin/sh " + string.Format(command, marker));

			// With -displayfd 1, Xvfb picks a free display and prints its number on standard
			// output.
			using (var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				try
				{
					var display = xvfb.StandardOutput.ReadLineAsync();
					// The test waits at most 30 seconds for that line.
					Assert.Same(display, await Task.WhenAny(display, Task.Delay(30000)));

					Assert.Equal(0, Run(":" + (await display).Trim()));
					// Null means no marker was written, so no uninstall command ran.
					Assert.Equal(expected, File.Exists(marker) ? File.ReadAllText(marker).Trim() : null);
				}
				finally
				{
					// The server is stopped whether or not the assertions passed.
					if (!xvfb.HasExited)
						xvfb.Kill();
					xvfb.WaitForExit(10000);
				}
			}
		}
	}
}
