using System;
using System.IO;

namespace Elravan.Document.Logging
{
    /// <summary>
    /// Writes the layout log to the console
    /// </summary>
    public class ConsoleLogger : IDocumentLogger
	{
		public ConsoleLogger()
		{
			// By default only progress and error entries are requested from the console.
			EntryTypes = LogEntryTypes.Progress | LogEntryTypes.Errors;
		}

		public LogEntryTypes EntryTypes { get; set; }

        /// <summary>
        /// Writes a line of text to the document layout log
        /// </summary>
        /// <param name="text">The text to be written</param>
        public void WriteLine(string text)
		{
			Console.WriteLine(text);
		}

        /// <summary>
        /// Writes an exception to the document layout log
        /// </summary>
        /// <param name="ex">The exception to be written</param>
        public void WriteException(Exception ex)
		{
			Console.WriteLine("EXCEPTION:");
			Console.WriteLine(ex.Message);
			int i = 0;
			// Each inner exception is printed one tab deeper than the one that wrapped it.
			for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
			{
				Console.WriteLine(new string('\t', ++i) + inner.Message);
			}
			Console.WriteLine(ex.StackTrace);
		}

		public void Dispose()
		{
		}
	}



	/// <summary>
	/// Layout log that discards everything written to it
	/// </summary>
	public class DebuggerLogger : IDocumentLogger
	{
		public DebuggerLogger()
		{
			// Requests every entry type, though WriteLine and WriteException discard what they
			// receive.
			EntryTypes = LogEntryTypes.All;
		}

		public LogEntryTypes EntryTypes { get; set; }

		/// <summary>
		/// Writes a line of text to the document layout log
		/// </summary>
		/// <param name="text">The text to be written</param>
		public void WriteLine(string text)
		{
		}

		/// <summary>
		/// Writes an exception to the document layout log
		/// </summary>
		/// <param name="ex">The exception to be written</param>
		public void WriteException(Exception ex)
		{
		}

		public void Dispose()
		{
		}
	}



	/// <summary>
	/// Writes the layout log to a stream
	/// </summary>
	public class StreamLogger : IDocumentLogger
	{
		private readonly StreamWriter _sw;

		public StreamLogger(Stream stream)
		{
			// The writer owns the stream; disposing the logger disposes the stream too.
			_sw = new StreamWriter(stream);

			EntryTypes = LogEntryTypes.Progress | LogEntryTypes.Errors;
			// Flushing after every write keeps the log complete if the process stops unexpectedly.
			AutoFlush = true;
		}

		public LogEntryTypes EntryTypes { get; set; }

		/// <summary>
		/// If true, the stream is flushed after each write operation
		/// </summary>
		public bool AutoFlush { get; set; }

		/// <summary>
		/// Writes a line of text to the document layout log
		/// </summary>
		/// <param name="text">The text to be written</param>
		public void WriteLine(string text)
		{
			_sw.WriteLine(text);
			if (AutoFlush)
				_sw.Flush();
		}

		/// <summary>
		/// Writes an exception to the document layout log
		/// </summary>
		/// <param name="ex">The exception to be written</param>
		public void WriteException(Exception ex)
		{
			_sw.WriteLine("EXCEPTION:");
			_sw.WriteLine(ex.Message);
			_sw.WriteLine(ex.StackTrace);
			if (AutoFlush)
				_sw.Flush();
		}

		public void Dispose()
		{
			if (_sw != null)
			{
				_sw.Flush();
				_sw.Dispose();
			}
		}
	}

}
