using DorvaLix.Couchbase;
using Couchbase.Lite;
using Elravan.API.Data;
using System;
using System.ComponentModel.DataAnnotations;


namespace Elravan.Couchbase.Data
{
	public class Contact : CouchbaseDocumentCreateModify, IContact
	{
		string _contactName;
		string _title;
		string _phone;
		string _mobilePhone;
		string _otherPhone;
		string _fax;
		string _email;
		string _notes;
		Guid _ownerFirmGuid;

		public Contact() : base("Contact")
		{ }
		/// <summary>
		/// card must not be null, since its RowId is read. OwnerFirmGuid is not set here, so no
		/// channels are assigned by this factory.
		/// </summary>
		public static Contact CreateContact(ICard card, Guid userId, string volume)
		{
			return new Contact 
			{
				CreateUserId = userId, 
				CreateDate = DateTimeOffset.UtcNow, 
				CardGuid = card.RowId, 
				Volume = volume,
			};
		}

		public Guid OwnerFirmGuid
		{
			get { return _ownerFirmGuid; }
			set
			{
				SetProperty(ref _ownerFirmGuid, value);
				// give context to our new contact
				channels = new string[] { _ownerFirmGuid.ToChannel() }; 
			}
		}

		public Guid CardGuid { get; set; }

		/// <summary>
		/// When validated with data annotations, ContactName must be 1 to Length125 characters
		/// long.
		/// </summary>
		[StringLength(Length125, MinimumLength = 1)]
		public string ContactName
		{
			get { return _contactName; }
			set { SetProperty(ref _contactName, value); }
		}

		[StringLength(Length100)]
		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, value); }
		}

		[StringLength(Length20)]
		[DataType(DataType.PhoneNumber)]
		public string Phone
		{
			get { return _phone; }
			set { SetProperty(ref _phone, value); }
		}

		[StringLength(Length20)]
		[DataType(DataType.PhoneNumber)]
		public string MobilePhone
		{
			get { return _mobilePhone; }
			set { SetProperty(ref _mobilePhone, value); }
		}

		[StringLength(Length20)]
		[DataType(DataType.PhoneNumber)]
		public string OtherPhone
		{
			get { return _otherPhone; }
			set { SetProperty(ref _otherPhone, value); }
		}

		[StringLength(Length20)]
		[DataType(DataType.PhoneNumber)]
		public string Fax
		{
			get { return _fax; }
			set { SetProperty(ref _fax, value); }
		}

		[StringLength(Length255)]
		[DataType(DataType.EmailAddress)]
		public string Email
		{
			get { return _email; }
			set { SetProperty(ref _email, value); }
		}

		[StringLength(250)]
		public string Note
		{
			get { return _notes; }
			set { SetProperty(ref _notes, value); }
		}

		[StringLength(Length5)]
		public string Volume { get; set; }

		public bool IsDeleted { get; set; }

		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			base.FromDocument(doc, database);
			if (doc == null)
				return;
			// OwnerFirmGuid goes through its setter, so the channels are rebuilt from the loaded
			// firm. The string fields are written to their backing fields directly, bypassing
			// SetProperty.
			OwnerFirmGuid = doc.GetGuidRequired("OwnerFirmGuid");
			CardGuid = doc.GetGuidRequired("CardGuid");
			_contactName = doc.GetString("ContactName");
			_title = doc.GetString("Title");
			_phone = doc.GetString("Phone");
			_mobilePhone = doc.GetString("MobilePhone");
			_otherPhone = doc.GetString("OtherPhone");
			_fax = doc.GetString("Fax");
			_email = doc.GetString("Email");
			// The stored key "Note" fills the _notes field behind the Note property.
			_notes = doc.GetString("Note");
			Volume = doc.GetString("Volume");
		}

		public override MutableDocument ToDocument()
		{
			var md = base.ToDocument();
			md.SetGuid("OwnerFirmGuid", OwnerFirmGuid);
			md.SetGuid("CardGuid", CardGuid);
			md.SetString("ContactName", ContactName);
			md.SetString("Title", Title);
			md.SetString("Phone", Phone);
			md.SetString("MobilePhone", MobilePhone);
			md.SetString("OtherPhone", OtherPhone);
			md.SetString("Fax", Fax);
			md.SetString("Email", Email);
			md.SetString("Note", Note);
			md.SetString("Volume", Volume);
			// Channels are set again from OwnerFirmGuid, so the saved document carries the owner
			// firm's channel.
			md.SetChannels(new[] { OwnerFirmGuid.ToChannel() });
			return md;
		}
	}
}
