/*
 * Checks ErrorHandler.Report for each report type and automation mode, and also Log and
 * MessageBox.Show. Raised interactions and task status are read back from TestEnvironment, and log
 * output is read from Arius.Log in the configuration folder. The constructor calls
 * TestEnvironment.Init before each test, and the collection attribute keeps these tests from
 * running in parallel with the other classes that share the static ErrorHandler settings.
 */
using System;
using System.IO;
using Belnevan.Client.Common.Interaction;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    [Collection(EnvironmentCollection.Name)]
    public class ErrorHandlerTests
    {
        private static string LogFile => Path.Combine(Utilities.ConfigurationDir, "Arius.Log");

        public ErrorHandlerTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void Report_logs_the_error_and_raises_a_notification()
        {
            // An ERROR report raises exactly one Notification titled with the caption. Both the
            // message and the exception text reach its content and the log.
            ErrorHandler.Report("Project could not be saved", new IOException("disk full"), ErrorHandler.ReportType.ERROR, "Save");

            var note = Assert.IsType<Notification>(Assert.Single(TestEnvironment.Interaction.Raised));
            Assert.Equal("Save", note.Title);
            Assert.Contains("Project could not be saved", (string)note.Content);
            Assert.Contains("disk full", (string)note.Content);
            Assert.Contains("disk full", File.ReadAllText(LogFile));
        }

        [Theory]
        [InlineData(ErrorHandler.ReportType.WARNING)]
        [InlineData(ErrorHandler.ReportType.TOAST)]
        public void Warnings_and_toasts_raise_no_notification(ErrorHandler.ReportType type)
        {
            // A GUID makes the message unique, so the log match comes from this call and not from
            // text an earlier test left in the same file.
            var message = "note " + Guid.NewGuid();
            ErrorHandler.Report(message, null, type);

            Assert.Empty(TestEnvironment.Interaction.Raised);
            Assert.Contains(message, File.ReadAllText(LogFile));
            // A toast goes to the status line of the current task.
            Assert.Equal(type == ErrorHandler.ReportType.TOAST ? message : null, TestEnvironment.Tasks.Task.Status);
        }

        [Fact]
        public void Throw_mode_throws_instead_of_reporting()
        {
            ErrorHandler.AutomationMode = ErrorAutomationMode.Throw;
            var inner = new InvalidOperationException("inner");

            // xUnit's Throws requires the exact type, so Report must throw a plain Exception, not
            // a subclass.
            var ex = Assert.Throws<Exception>(() => ErrorHandler.Report("failed", inner));

            Assert.Equal("failed", ex.Message);
            Assert.Same(inner, ex.InnerException);
            Assert.Empty(TestEnvironment.Interaction.Raised);
        }

        [Fact]
        public void Legacy_mode_collects_error_messages()
        {
            ErrorHandler.AutomationMode = ErrorAutomationMode.Legacy;
            // LastErrorMessage is static, so it is cleared before the three reports are collected.
            ErrorHandler.LastErrorMessage = string.Empty;

            ErrorHandler.Report("first", null, ErrorHandler.ReportType.ERROR);
            ErrorHandler.Report("only a warning", null, ErrorHandler.ReportType.WARNING);
            ErrorHandler.Report("second", null, ErrorHandler.ReportType.ERROR);

            // Each error is added with a trailing "\r\n", and the warning is left out.
            Assert.Equal("first\r\nsecond\r\n", ErrorHandler.LastErrorMessage);
        }

        [Fact]
        public void Log_appends_the_caller_and_the_exception_chain()
        {
            ErrorHandler.Log("while loading", new Exception("outer", new FormatException("bad number")));

            var log = File.ReadAllText(LogFile);
            // The log line starts with the calling method's name, then " --> ", the message and ":
            // ", and the inner exception's message appears as well.
            Assert.Contains(nameof(Log_appends_the_caller_and_the_exception_chain) + " --> while loading: ", log);
            Assert.Contains("bad number", log);
        }

        [Fact]
        public void MessageBox_returns_what_the_view_confirmed()
        {
            // The callback answers each raised Confirmation as a view would, and Show returns that
            // answer.
            TestEnvironment.Interaction.OnRaised = c => ((Confirmation)c).Confirmed = true;

            Assert.True(MessageBox.Show("Overwrite?", "Save"));
            var confirmation = Assert.IsType<Confirmation>(Assert.Single(TestEnvironment.Interaction.Raised));
            Assert.Equal("Overwrite?", confirmation.Content);
        }
    }
}
