/*
 * Reports and logs client errors. Report either throws, in Throw mode, or first writes the message
 * and any exception text to a log file. Depending on the report type and RunQuit, it then raises a
 * notification through the interaction service or sets the current task's status. Log appends
 * timestamped entries to a file in the configuration directory and starts the file again once it
 * grows past 10,000,000 bytes. AutomationMode, LastErrorMessage and RunQuit are static, so every
 * caller in the process shares them.
 */
using CommonServiceLocator;
using Belnevan.Client.Common.Interaction;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;

namespace Belnevan.Client.Common
{
	public class ErrorHandler
	{
		public static ErrorAutomationMode AutomationMode = ErrorAutomationMode.Interactive;
		/// <summary>
		/// True only in Legacy mode; Interactive and Throw both give false.
		/// </summary>
		public static bool IsAutomated => AutomationMode == ErrorAutomationMode.Legacy;
		/// <summary>
		/// Collects ERROR messages, each followed by CRLF, only while IsAutomated is true; nothing
		/// in this class clears it.
		/// </summary>
		public static string LastErrorMessage = string.Empty;
		/// <summary>
		/// When true, Report still logs but raises no notification and sets no task status.
		/// </summary>
		public static bool RunQuit = false;
		public enum ReportType
		{
			ERROR, WARNING, INFORMATIONAL, TOAST,
			// The names the other parts report with; Error and Warning are the same kinds as ERROR and WARNING.
			Error = ERROR, Warning = WARNING,
			Log = TOAST + 1, CONSOLE, ConsoleALL, Critical, Output, NonCritical, REPORT, Silent, All, MessageBox
		};
		private static string BelnevanLogFile = Utilities.ApplicationName + ".Log";
		public static void Report(string Msg, Exception Ex = null, ReportType RepType = ReportType.ERROR, string caption = null)
		{
			// In Throw mode nothing is logged or shown. The exception's message and stack trace go
			// to standard error, and a new exception wrapping Ex is thrown outside the try block,
			// so the catch below does not swallow it.
			if(AutomationMode == ErrorAutomationMode.Throw)
			{
				if (Ex != null)
				{
					Console.Error.WriteLine(Ex.Message);
					Console.Error.WriteLine(Ex.StackTrace);
				}
				throw new Exception(Msg, Ex);
			}

			try
			{
				if (IsAutomated)
					if (RepType == ReportType.ERROR)
						LastErrorMessage = LastErrorMessage + Msg + "\r\n";

				string LongMessage = Msg;

				if (Ex != null)
					LongMessage = Msg + "\r\n\r\n" + Ex.ToString();

				ErrorHandler.Log(LongMessage);

				// The else binds to the inner if. TOAST sets the task status, WARNING is only
				// logged, and every other type raises a notification titled with the caption or
				// else the type's name.
				if (ErrorHandler.RunQuit == false)
					if (RepType != ReportType.TOAST && RepType != ReportType.WARNING)
						ServiceLocator.Current.GetInstance<IInteractionService>().NovusInteractionRequest.NovusRaise(new Notification
						{
							Title = caption ?? RepType.ToString(),
							Content = LongMessage
						});
					else if (RepType == ReportType.TOAST)
						ServiceLocator.Current.GetInstance<ITaskManager>().CurrentTask.Status = LongMessage;
			}
			catch (Exception ex) { /* Nothing we really can do */}

		}

		public  static void Log(string Msg, [CallerMemberName] string calledFrom = null)
		{
			try
			{
                string sConfigDir = Utilities.ConfigurationDir;
				string sLogFile = Path.Combine(sConfigDir, BelnevanLogFile);

				Directory.CreateDirectory(sConfigDir);
				if (!File.Exists(sLogFile))
					File.Create(sLogFile).Close();
				else
				{
					FileInfo finfo = new FileInfo(sLogFile);

					if (finfo.Length > 10000000)
					{
						File.Delete (sLogFile);
						ErrorHandler.Log(Msg);
					}
				}

				// The entry reads "<local time> <caller> --> message", followed by CRLF, a dashed
				// separator line and CRLF.
				var builder = new StringBuilder(DateTime.Now.ToString());
				if (!string.IsNullOrWhiteSpace(calledFrom))
					builder.Append(' ').Append(calledFrom);
				builder.Append(" --> ").Append(Msg).Append("\r\n-----------------------------------------------------------------------\r\n");
				File.AppendAllText(sLogFile, builder.ToString());
			}
			catch (Exception ex) { /* Nothing we really can do */}
		}

		/// <summary>
		/// Walks the InnerException chain, writing each exception's ToString on its own line after
		/// "msg: ". It then passes calledFrom on, so the entry names the original caller rather
		/// than this overload.
		/// </summary>
		public static void Log(string msg, Exception ex, [CallerMemberName] string calledFrom = null)
		{
			var sb = new StringBuilder(msg);
			sb.Append(": ");
			for (; ex != null; ex = ex.InnerException)
				sb.AppendLine(ex.ToString());
			Log(sb.ToString(), calledFrom);
		}

		/// <summary>
		/// Writes LogEntry only when a LogFile.txt exists beside the executing assembly, so that
		/// file's presence switches the logging on. The "file:\" left by GetDirectoryName on the
		/// CodeBase URI is removed first.
		/// </summary>
		public static void OptionalLogger(string LogEntry)
		{
			var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\LogFile.txt";

			if (assemblyPath.IndexOf("file:\\") != -1)
				assemblyPath = assemblyPath.Replace("file:\\", "");

			if (File.Exists(assemblyPath))
				Log(LogEntry);
		}

		/// <summary>
		/// True when the current process name, lower-cased, contains ".vshost" or "devenv".
		/// </summary>
		public static bool IsInDesignMode => System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower().Contains(".vshost") || System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower().Contains("devenv");
	}
}
