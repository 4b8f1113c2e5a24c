/*
 * Carries layout progress: message, percentage, completion, any exception, plus the inherited
 * Cancel flag.
 */
using System;
using System.ComponentModel;

namespace Elravan.Document
{
	public class LayoutProgressEventArgs : CancelEventArgs
	{
		public string Message { get; set; }
		public int PercentComplete { get; set; }
		public bool IsComplete { get; set;}
		public Exception Exception { get; set;}
	}
}
