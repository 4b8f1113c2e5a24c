using Couchbase.Lite;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data.Tracking;
using System;
using static DorvaLix.Couchbase.Extensions;

namespace Elravan.Couchbase.Tracking
{
    public class LogEntry : CouchbaseDocument, ILogEntry
    {
        public LogEntry() : base("LogEntry") { }

        public Guid UserId { get; set; }
        public DateTimeOffset LogDate { get; set; }
        public LogAreas LogArea { get; set; }
        public LogSubAreas SubArea { get; set; }
        public PlatformCodes PlatformCode { get; set; }
        public string Data { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionStackTrace { get; set; }
        public bool IsSuccess { get; set; }
        public Guid? RelatedLogId { get; set; }
        public Guid? DataObjectRowId { get; set; }
        public string Volume { get; set; }
        public string DetailsType { get; set; }
        public string Details { get; set; }

        #region Database methods

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            // UserId is the only field read with the required getter; the two optional GUIDs use
            // the plain getter and can come back null.
            UserId = doc.GetGuidRequired(nameof(UserId));
            LogDate = doc.GetDate(nameof(LogDate));
            // Enums are cast straight from the stored integers, so renumbering LogAreas,
            // LogSubAreas or PlatformCodes changes the meaning of records already saved.
            LogArea = (LogAreas)doc.GetInt(nameof(LogArea));
            SubArea = (LogSubAreas)doc.GetInt(nameof(SubArea));
            PlatformCode = (PlatformCodes)doc.GetInt(nameof(PlatformCode));
            Data = doc.GetString(nameof(Data));
            ExceptionMessage = doc.GetString(nameof(ExceptionMessage));
            ExceptionStackTrace = doc.GetString(nameof(ExceptionStackTrace));
            IsSuccess = doc.GetBoolean(nameof(IsSuccess));
            RelatedLogId = doc.GetGuid(nameof(RelatedLogId));
            DataObjectRowId = doc.GetGuid(nameof(DataObjectRowId));
            Volume = doc.GetString(nameof(Volume));
            DetailsType = doc.GetString(nameof(DetailsType));
            Details = doc.GetString(nameof(Details));
        }

        public override MutableDocument ToDocument()
        {
            // Keys come from nameof, so renaming a property changes the key it is written under,
            // and older documents no longer match when read.
            var doc = base.ToDocument();
            doc.SetGuid(nameof(UserId), UserId);
            doc.SetDate(nameof(LogDate), LogDate);
            doc.SetInt(nameof(LogArea), (int)LogArea);
            doc.SetInt(nameof(SubArea), (int)SubArea);
            doc.SetInt(nameof(PlatformCode), (int)PlatformCode);
            doc.SetString(nameof(Data), Data);
            doc.SetString(nameof(ExceptionMessage), ExceptionMessage);
            doc.SetString(nameof(ExceptionStackTrace), ExceptionStackTrace);
            doc.SetBoolean(nameof(IsSuccess), IsSuccess);
            doc.SetGuid(nameof(RelatedLogId), RelatedLogId);
            doc.SetGuid(nameof(DataObjectRowId), DataObjectRowId);
            doc.SetString(nameof(Volume), Volume);
            doc.SetString(nameof(DetailsType), DetailsType);
            doc.SetString(nameof(Details), Details);

            return doc;
        }


        #endregion
    }
}
