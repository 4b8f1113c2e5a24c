using Couchbase.Lite;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Elravan.Couchbase.Data
{
    /// <summary>
    /// Note for details of a user's followup/conversation.
    /// </summary>
    public class Note : CouchbaseDocumentCreateModify, INote
	{
		/// <summary>
		/// Backing fields let the change-tracked properties go through SetProperty, while
		/// FromDocument writes most of them directly and so makes no SetProperty calls while
		/// loading.
		/// </summary>
		private Guid _ownerFirmGuid;
		private string _noteText;
		private DateTimeOffset _noteDate;
		private Guid _noteUserId;
		private string _username;
		private DateTimeOffset? _followUpDate;
		private Guid? _followUpUserId;
		private string _followUpUsername;
		private bool _isDeleted;
		private DateTimeOffset? _completeDate;
		private Guid? _completeUserId;
		private string _completeUsername;

		public Note()
            : base("Note")
        { }

		public Guid OwnerFirmGuid
		{
			get { return _ownerFirmGuid; }
			set
			{
				SetProperty(ref _ownerFirmGuid, value);
				// The channel list is rebuilt from the owner firm on each set. FromDocument
				// assigns through this property, so a loaded note gets its channel even when the
				// stored guid is missing and Guid.Empty is used instead.
				channels = new string[]
				{
					OwnerFirmGuid.ToChannel()
				};
			}
		}

		public Guid CardGuid { get; set; }
		public bool IsUserCard { get; set; }
		public Guid? ContactId { get; set; }

		public DateTimeOffset NoteDate
		{
			get => _noteDate;
			set => SetProperty(ref _noteDate, value);
		}

		public string NoteText
		{
			get => _noteText;
			set => SetProperty(ref _noteText, value);
		}

		public Guid NoteUserId
		{
			get => _noteUserId;
			set => SetProperty(ref _noteUserId, value);
		}

		[StringLength(Length150)]
		public string Username
		{
			get => _username;
			set => SetProperty(ref _username, value);
		}

		[StringLength(Length5)]
		public string Volume { get; set; }

		public bool IsDeleted
		{
			get => _isDeleted;
			set => SetProperty(ref _isDeleted, value);
		}

		public DateTimeOffset? FollowUpDate
		{
			get => _followUpDate;
			set => SetProperty(ref _followUpDate, value);
		}

		/// <summary>
		/// Persisted under the key FollowUpMemberId but backed by _followUpUserId; the
		/// CompleteMemberId pair below follows the same pattern.
		/// </summary>
		public Guid? FollowUpMemberId
		{
			get => _followUpUserId;
			set => SetProperty(ref _followUpUserId, value);
		}

		public string FollowUpUsername
		{
			get => _followUpUsername;
			set => SetProperty(ref _followUpUsername, value);
		}

		public DateTimeOffset? CompleteDate
		{
			get => _completeDate;
			set => SetProperty(ref _completeDate, value);
		}

		public Guid? CompleteMemberId
		{
			get => _completeUserId;
			set => SetProperty(ref _completeUserId, value);
		}

		public string CompleteUsername
		{
			get => _completeUsername;
			set => SetProperty(ref _completeUsername, value);
		}

		[StringLength(Length100)]
		public string CompanyName { get; set; }

		public Guid? CityGuid { get; set; }

		[StringLength(Length50)]
		public string CityName { get; set; }

		public Guid? StateGuid { get; set; }

		[StringLength(Length50)]
		public string StateName { get; set; }

		public Guid? CountryGuid { get; set; }

		[StringLength(Length50)]
		public string CountryName { get; set; }

		[StringLength(Length20)]
		public string Phone { get; set; }

		[StringLength(Length255)]
		public string Email { get; set; }

		[StringLength(Length125)]
		public string ContactName { get; set; }

		[StringLength(Length100)]
		public string ContactTitle { get; set; }

		[StringLength(Length20)]
		public string ContactFax { get; set; }

		[NotMapped]
		[JsonIgnore]
		public bool IsOverdue
		{
			get
			{
				bool result = false;

				// Overdue means a follow-up date already past and no completion. For example, a
				// follow-up due yesterday with CompleteDate null gives true, and the same note
				// once completed gives false. UtcNow converts to a zero-offset DateTimeOffset, so
				// the comparison is by instant whatever offset the follow-up date carries.
				if (FollowUpDate.HasValue)
				{
					if (FollowUpDate.Value < DateTime.UtcNow)
					{
						if (!CompleteDate.HasValue)
						{
							result = true;
						}
					}
				}

				return result;
			}
		}

		[NotMapped]
		[JsonIgnore]
		public bool? IsComplete
		{
			get
			{
				bool? result;

				// There are three results: true once completed, false while a follow-up is pending
				// and not yet past, and null when the follow-up is overdue or there is no
				// follow-up. Completion is checked first, so a completed note with a past
				// follow-up is still true.
				if (CompleteDate.HasValue)
				{
					result = true;
				}
				else if (FollowUpDate.HasValue)
				{
					if (!IsOverdue)
						result = false;
					else
					{
						result = null;
					}
				}
				else
				{
					result = null;
				}

				return result;
			}
		}

		[NotMapped]
		[JsonIgnore]
		public string NoteDateString => (CompleteDate ?? FollowUpDate ?? NoteDate).ToLocalTime().ToString("d");

		[NotMapped]
		[JsonIgnore]
		public string CurrentUsername => CompleteDate != null
			? CompleteUsername
			: FollowUpDate != null ? FollowUpUsername : Username;

		[NotMapped]
		[JsonIgnore]
		public string Location
		{
			get
			{
				StringBuilder b = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(CityName))
				    b.Append(CityName);

                b.AppendToken(StateName, ", ");

                // The country is left out only when it equals "USA" exactly (ordinal,
                // case-sensitive); a null CountryName is still handed to AppendToken.
                if (!string.Equals("USA", CountryName))
                    b.AppendToken(CountryName, " ");

                return b.ToString();
			}
		}

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            // The base class reads its own fields first; a null document then leaves this note's
            // own fields as they were.
            if (doc == null)
                return;
            
			OwnerFirmGuid = doc.GetGuid("OwnerFirmGuid") ?? Guid.Empty;
			// The required getter is used for non-nullable guids, while nullable guid keys use
			// GetGuid and may load as null.
			CardGuid = doc.GetGuidRequired("CardGuid");
			IsUserCard = doc.GetBoolean("IsUserCard");
			ContactId = doc.GetGuid("ContactId");
            _noteDate = doc.GetDate("NoteDate");
            _noteText = doc.GetString("NoteText");
			_noteUserId = doc.GetGuidRequired("NoteUserId");
			_username = doc.GetString("Username");
			Volume = doc.GetString("Volume");
            _followUpDate = doc.GetDateOptional("FollowUpDate");
			_followUpUserId = doc.GetGuid("FollowUpMemberId");
			_followUpUsername = doc.GetString("FollowUpUsername");
            _completeDate = doc.GetDateOptional("CompleteDate");
			_completeUserId = doc.GetGuid("CompleteMemberId");
			_completeUsername = doc.GetString("CompleteUsername");
			CompanyName = doc.GetString("CompanyName");
			CityGuid = doc.GetGuid("CityGuid");
			CityName = doc.GetString("CityName");
			StateGuid = doc.GetGuid("StateGuid");
			StateName = doc.GetString("StateName");
			CountryGuid = doc.GetGuid("CountryGuid");
			CountryName = doc.GetString("CountryName");
			Phone = doc.GetString("Phone");
			Email = doc.GetString("Email");
			ContactName = doc.GetString("ContactName");
			ContactTitle = doc.GetString("ContactTitle");
			ContactFax = doc.GetString("ContactFax");
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            
			// Keys here must match those read in FromDocument; renaming one side only leaves that
			// value unread on the next load.
			doc.SetGuid("OwnerFirmGuid", OwnerFirmGuid);
			doc.SetGuid("CardGuid", CardGuid);
			doc.SetBoolean("IsUserCard", IsUserCard);
			doc.SetGuid("ContactId", ContactId);
            doc.SetDate("NoteDate", NoteDate);
            doc.SetString("NoteText", NoteText);
            doc.SetGuid("NoteUserId", NoteUserId);
            doc.SetString("Username", Username);
			doc.SetString("Volume", Volume);
			doc.SetDate("FollowUpDate", FollowUpDate);
			doc.SetGuid("FollowUpMemberId", FollowUpMemberId);
			doc.SetString("FollowUpUsername", FollowUpUsername);
			doc.SetDate("CompleteDate", CompleteDate);
			doc.SetGuid("CompleteMemberId", CompleteMemberId);
			doc.SetString("CompleteUsername", CompleteUsername);
			doc.SetString("CompanyName", CompanyName);
			doc.SetGuid("CityGuid", CityGuid);
			doc.SetString("CityName", CityName);
			doc.SetGuid("StateGuid", StateGuid);
			doc.SetString("StateName", StateName);
			doc.SetGuid("CountryGuid", CountryGuid);
			doc.SetString("CountryName", CountryName);
			doc.SetString("Phone", Phone);
			doc.SetString("Email", Email);
			doc.SetString("ContactName", ContactName);
			doc.SetString("ContactTitle", ContactTitle);
			doc.SetString("ContactFax", ContactFax);
			
            return doc;
        }
    }
}
