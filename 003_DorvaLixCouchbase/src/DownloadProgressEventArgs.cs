/*
 * Carries received and total byte counts and derives a completion percentage.
 */
using System;

namespace DorvaLix.Couchbase
{
	public class DownloadProgressEventArgs : EventArgs
	{
		public ulong BytesReceived { get; set; }

		public ulong TotalBytes { get; set; }

		public double PercentComplete
		{
			// E.g. 250 of 1000 bytes gives 25.
			get { return ((double)BytesReceived * 100) / TotalBytes; }
		}
	}
}
