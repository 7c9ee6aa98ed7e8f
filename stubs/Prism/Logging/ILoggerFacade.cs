// Stand-in for Prism 6's Prism.Logging (Prism is not served): the logger a bootstrapper creates
// first, and TextLogger, which writes each entry as a line to a TextWriter (Console.Out by default).
using System;
using System.Globalization;
using System.IO;

namespace Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public class TextLogger : ILoggerFacade
    {
        private readonly TextWriter _writer;

        public TextLogger() : this(Console.Out)
        {
        }

        public TextLogger(TextWriter writer)
        {
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public void Log(string message, Category category, Priority priority)
        {
            _writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{1}: {2}. Priority: {3}. Timestamp:{0:u}.",
                                            DateTime.Now, category.ToString().ToUpperInvariant(), message, priority));
        }
    }
}
