using Couchbase.Lite;

namespace DorvaLix.Couchbase
{
	/// <summary>
	/// This class supports the Sync Gateway metadata required for some sync gateway operations, such
	/// as deleting a document.
	/// </summary>
	public class GatewayDocument
	{
		/// <summary>
		/// Names match the gateway's metadata fields, so they must stay as they are.
		/// </summary>
		public string _rev { get; set; }
		public string _id { get; set; }
	}
}
