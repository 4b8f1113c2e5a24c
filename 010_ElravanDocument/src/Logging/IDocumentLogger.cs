/*
 * A disposable logging sink, filtered by combinable category flags, that writes text lines or
 * exceptions.
 */
using System;

namespace Elravan.Document.Logging
{
	[ Flags ]
	public enum LogEntryTypes
	{
		None		= 0,
		Progress	= 1,
		Errors		= 2,
		Layout		= 4,
		Database	= 8,
		All			= Progress | Errors | Layout | Database
	}

	public interface IDocumentLogger : IDisposable
	{
		LogEntryTypes EntryTypes { get; set; }

		void WriteLine(string text);
		void WriteException(Exception ex);
	}
}
