/*
 * Carries byte counts for an in-progress download and derives the completed percentage from them.
 */
using System;

namespace Elravan.API
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public ulong BytesReceived { get; set; }
        public ulong TotalBytes { get; set; }
        public double PercentComplete { get { return BytesReceived * 100.0 / TotalBytes; } }
    }
}
