// Stand-in for the Couchbase Server .NET SDK 3.x (CouchbaseNetClient): only the types and members
// the DorvaLix/Elravan code names. There is no Couchbase Server here, so Cluster.ConnectAsync fails
// as it does when no cluster answers at the connection string; nothing else is ever reached.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Couchbase.Diagnostics;
using Couchbase.KeyValue;
using Couchbase.Query;
using Newtonsoft.Json;

namespace Couchbase
{
	public class CouchbaseException : Exception
	{
		public CouchbaseException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}

	public class ClusterOptions
	{
		public string ConnectionString { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool Compression { get; set; }
		public bool EnableDnsSrvResolution { get; set; } = true;
		public bool EnableConfigPolling { get; set; } = true;
		public TimeSpan KvTimeout { get; set; } = TimeSpan.FromSeconds(2.5);
		public Core.IO.Serializers.ITypeSerializer Serializer { get; set; }
	}

	public interface ICluster : IDisposable, IAsyncDisposable
	{
		IServiceProvider ClusterServices { get; }
		ValueTask<IBucket> BucketAsync(string name);
		Task<IQueryResult<T>> QueryAsync<T>(string statement, QueryOptions options = null);
		Task<IQueryResult<T>> QueryAsync<T>(string statement, Action<QueryOptions> options);
		Task WaitUntilReadyAsync(TimeSpan timeout);
	}

	public interface IBucket : IDisposable, IAsyncDisposable
	{
		ValueTask<ICouchbaseCollection> DefaultCollectionAsync();
		Task<IPingReport> PingAsync(params ServiceType[] serviceTypes);
	}

	public static class Cluster
	{
		/// <summary>
		/// Always returns a faulted task holding an UnambiguousTimeoutException, whatever the
		/// options, so no ICluster is ever produced; the SDK's Cluster.ConnectAsync instead
		/// connects to the cluster the connection string names and returns it.
		/// </summary>
		public static Task<ICluster> ConnectAsync(ClusterOptions options) =>
			Task.FromException<ICluster>(new Core.Exceptions.UnambiguousTimeoutException(
				$"The cluster at {options?.ConnectionString} could not be reached: no Couchbase Server answered."));
	}
}

namespace Couchbase.Core.Exceptions
{
	public class UnambiguousTimeoutException : CouchbaseException
	{
		public UnambiguousTimeoutException(string message) : base(message)
		{
		}
	}
}

namespace Couchbase.Core.Exceptions.KeyValue
{
	public class DocumentNotFoundException : CouchbaseException
	{
		public DocumentNotFoundException(string message = "The document was not found.") : base(message)
		{
		}
	}
}

namespace Couchbase.Core.Version
{
	public readonly struct ClusterVersion
	{
		public ClusterVersion(System.Version version) => Version = version;

		public System.Version Version { get; }
	}

	public interface IClusterVersionProvider
	{
		ValueTask<ClusterVersion?> GetVersionAsync();
	}
}

namespace Couchbase.Core.IO.Serializers
{
	/// <summary>
	/// Declares no members in this stub, unlike the SDK's serializer interface, which carries the
	/// serialize and deserialize methods; DefaultSerializer here only keeps the two settings
	/// objects it is given.
	/// </summary>
	public interface ITypeSerializer
	{
	}

	/// <summary>The JSON.NET settings a cluster would (de)serialize documents with.</summary>
	public class DefaultSerializer : ITypeSerializer
	{
		public DefaultSerializer(JsonSerializerSettings deserializationSettings, JsonSerializerSettings serializerSettings)
		{
			DeserializationSettings = deserializationSettings;
			SerializerSettings = serializerSettings;
		}

		public JsonSerializerSettings DeserializationSettings { get; }
		public JsonSerializerSettings SerializerSettings { get; }
	}
}

namespace Couchbase.Diagnostics
{
	public enum ServiceType
	{
		KeyValue,
		Query,
		Analytics,
		Search,
		Views,
		Management,
	}

	public enum ServiceState
	{
		Ok,
		Timeout,
		Error,
	}

	public interface IEndpointDiagnostics
	{
		ServiceState? State { get; }
	}

	public interface IPingReport
	{
		string Id { get; }
		IDictionary<string, IEnumerable<IEndpointDiagnostics>> Services { get; }
	}
}

namespace Couchbase.KeyValue
{
	public class GetOptions
	{
	}

	public class UpsertOptions
	{
	}

	public class RemoveOptions
	{
	}

	public class ExistsOptions
	{
	}

	public interface IGetResult : IDisposable
	{
		T ContentAs<T>();
	}

	public interface IMutationResult
	{
		ulong Cas { get; }
	}

	public interface IExistsResult
	{
		bool Exists { get; }
	}

	public interface ICouchbaseCollection
	{
		Task<IGetResult> GetAsync(string id, GetOptions options = null);
		Task<IMutationResult> UpsertAsync<T>(string id, T content, UpsertOptions options = null);
		Task RemoveAsync(string id, RemoveOptions options = null);
		Task<IExistsResult> ExistsAsync(string id, ExistsOptions options = null);
	}
}

namespace Couchbase.Query
{
	public enum QueryStatus
	{
		Running,
		Success,
		Errors,
		Completed,
		Stopped,
		Timeout,
		Closed,
		Fatal,
		Aborted,
		Unknown,
	}

	public enum QueryScanConsistency
	{
		NotBounded,
		RequestPlus,
	}

	public class Error
	{
		public int Code { get; set; }
		public string Message { get; set; }
	}

	public class QueryMetaData
	{
		public QueryStatus Status { get; set; }
	}

	public interface IQueryResult<T> : IDisposable, IAsyncEnumerable<T>
	{
		IAsyncEnumerable<T> Rows { get; }
		QueryMetaData MetaData { get; }
		IList<Error> Errors { get; }
	}

	/// <summary>The named parameters and scan consistency of a N1QL query.</summary>
	public class QueryOptions
	{
		public Dictionary<string, object> NamedParameters { get; } = new Dictionary<string, object>();
		public QueryScanConsistency Consistency { get; private set; }

		public bool IsAdHoc { get; private set; } = true;
		public bool IsMetricsEnabled { get; private set; }

		public QueryOptions AdHoc(bool adHoc) { IsAdHoc = adHoc; return this; }

		public QueryOptions Metrics(bool metrics) { IsMetricsEnabled = metrics; return this; }

		public QueryOptions Parameter(string name, object value)
		{
			NamedParameters[name] = value;
			return this;
		}

		public QueryOptions ScanConsistency(QueryScanConsistency scanConsistency)
		{
			Consistency = scanConsistency;
			return this;
		}
	}
}
