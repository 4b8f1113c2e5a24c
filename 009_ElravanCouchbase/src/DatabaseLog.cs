/*
 * Records application log entries in a dedicated local database that replicates push-only to a
 * sync gateway. LogSuccess and LogFailure both funnel into LogSuccessOrFailure, which fills a
 * LogEntry from caller values and manager defaults, saves it and returns its new row id.
 * GetLogEntries filters entries by optional criteria and rehydrates each match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorvaLix.Couchbase;
using Couchbase.Lite.Sync;
using Elravan.API.Data;
using Couchbase.Lite;
using Elravan.API.Data.Tracking;
using Newtonsoft.Json;
using Couchbase.Lite.Query;
using Elravan.Couchbase.Tracking;

namespace Elravan.Couchbase
{
	[Description("Logging")]
	public class DatabaseLog : DatabaseBase, IDatabaseLog
	{
		#region Constructors

		public DatabaseLog(DatabaseManager owner) : base(owner)
		{
		}

		#endregion

		#region Public properties

		public override string DatabaseName { get { return "ElravanLog"; } }
		public override string BucketName { get { return "ElravanLog"; } }
		public override string SyncGatewayName { get { return "log"; } }

		#endregion

		#region Initialization

		protected override ReplicatorConfiguration GetReplicatorConfiguration()
		{
			// Continuous push sends entries written locally to the gateway as they appear, while
			// nothing is pulled back; the channel is derived from the current user id.
			return new ReplicatorConfiguration(Database, new URLEndpoint(Manager.GetDatabaseUri(SyncGatewayName)))
			{
				Continuous = true,
				ReplicatorType = ReplicatorType.Push,
				Channels = new[] { Manager.UserId.ToChannel() },
				Authenticator = Helpers.GetGatewayAuthenticator()
			};
		}

		protected override void SetupDatabase()
		{
			// The first index key is the boolean result of the LogEntry type comparison, followed
			// by LogDate and then LogArea.
			Database.CreateIndex("IX_LogEntry_DateArea", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.String("LogEntry"))),
				ValueIndexItem.Expression(Expression.Property("LogDate")),
				ValueIndexItem.Expression(Expression.Property("LogArea"))));
		}
		#endregion

		#region Log Entries

		public Guid LogSuccess(LogAreas area, string data, LogSubAreas subArea = LogSubAreas.NotSet, Guid? relatedLogId = null, Guid? dataObjectRowId = null, Type detailsType = null, object details = null, Guid? userId = null, string volume = null)
		{
			return LogSuccessOrFailure(isSuccess: true, area: area, data: data, subArea: subArea,
				relatedLogId: relatedLogId, dataObjectRowId: dataObjectRowId,
				detailsType: detailsType, details: details, userId: userId, volume: volume);
		}

		public Guid LogFailure(LogAreas area, string data, Exception error = null, LogSubAreas subArea = LogSubAreas.NotSet, Guid? relatedLogId = null, Guid? dataObjectRowId = null, Type detailsType = null, object details = null, Guid? userId = null, string volume = null)
		{
			return LogSuccessOrFailure(isSuccess: false, area: area, data: data, subArea: subArea,
				relatedLogId: relatedLogId, dataObjectRowId: dataObjectRowId,
				error:error, detailsType: detailsType, details: details, userId: userId, volume: volume);
		}

		/// <summary>
		/// IsSuccess comes from the caller: LogFailure stores a failure with or without an exception.
		/// </summary>
		private Guid LogSuccessOrFailure(bool isSuccess, LogAreas area, string data, LogSubAreas subArea, Guid? relatedLogId, Guid? dataObjectRowId, Exception error = null, Type detailsType = null, object details = null, Guid? userId = null, string volume = null)
		{
			LogEntry entry;

			entry = new LogEntry
			{
				RowId = Guid.NewGuid(),
				UserId = userId ?? Manager.UserId,
				PlatformCode = Manager.PlatformCode,
				LogDate = DateTimeOffset.UtcNow,
				IsSuccess = isSuccess,
				LogArea = area,
				SubArea = subArea,
				Data = data,
				DataObjectRowId = dataObjectRowId,
				RelatedLogId = relatedLogId,
				ExceptionMessage = error != null ? error.Message : null,
				ExceptionStackTrace = error != null ? error.StackTrace : null,
				Volume = volume ?? Elravan.Couchbase.Database.Current.CurrentVolumeLetter,
				DetailsType = detailsType != null ? detailsType.FullName : null,
				Details = details == null ? null : JsonConvert.SerializeObject(details)
			};

			Save(entry);

			return entry.RowId;
		}

		#endregion

		/// <summary>
		/// Null isSuccess and LogAreas.NotSet each mean "no filter" on that field, so the defaults
		/// return every log entry.
		/// </summary>
		public IEnumerable<ILogEntry> GetLogEntries(bool? isSuccess = null, LogAreas logArea = LogAreas.NotSet)
		{
			List<LogEntry> result;
			IExpression expression;

			result = new List<LogEntry>();
			expression = CreateDocumentTypeIdFilter("LogEntry");

			// Each given filter is ANDed onto the document-type filter; for example, isSuccess
			// false with an area yields type, IsSuccess = false and LogArea = the area's integer
			// value.
			if (isSuccess != null)
				expression = expression.And(Expression.Property("IsSuccess").EqualTo(Expression.Boolean((bool)isSuccess)));
			if (logArea != LogAreas.NotSet)
				expression = expression.And(Expression.Property("LogArea").EqualTo(Expression.Int((int)logArea)));

			// The query selects only document ids; each full document is then loaded by id and
			// converted, and the results are collected into a list before the query is disposed.
			using (IWhere query = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database)).Where(expression))
			{
				foreach (var item in query.Execute())
				{
					LogEntry entry;

					entry = new LogEntry();
					entry.FromDocument(Database.GetDocument(item.GetId()), this);
					result.Add(entry);
				}
			}

			return result;
		}
	}
}
