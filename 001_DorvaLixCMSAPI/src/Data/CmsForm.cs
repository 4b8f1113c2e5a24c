/*
 * A CMS form with its display texts, audit fields and field list. It can validate its fields and
 * package their values into a CmsFormSubmitRequest for CmsFormHttpClient.SubmitForm.
 */
using DorvaLix.CMS.API.ServiceLayer;
using System;
using System.Collections.ObjectModel;

namespace DorvaLix.CMS.API.Data
{
	public class CmsForm : CmsDataItem
	{
		public CmsForm()
		{
			Fields = new ObservableCollection<CmsFormField>();
		}

		public System.Guid FormGuid { get; set; }

		private string _formTitle;
		public string FormTitle
		{
			get { return _formTitle; }
			set { SetProperty(ref _formTitle, value); }
		}

		private string _submitButtonText;
		public string SubmitButtonText
		{
			get { return _submitButtonText; }
			set { SetProperty(ref _submitButtonText, value); }
		}

		private string _invitationMessage;
		public string InvitationMessage
		{
			get { return _invitationMessage; }
			set { SetProperty(ref _invitationMessage, value); }
		}

		private string _languageCode;
		public string LanguageCode
		{
			get { return _languageCode; }
			set { SetProperty(ref _languageCode, value); }
		}

		private string _confirmationText;
		public string ConfirmationText
		{
			get { return _confirmationText; }
			set { SetProperty(ref _confirmationText, value); }
		}

		/// <summary>
		/// A new form confirms on screen unless JSON supplies another type.
		/// </summary>
		private FormConfirmationTypes _confirmationType = FormConfirmationTypes.Screen;
		public FormConfirmationTypes ConfirmationType
		{
			get { return _confirmationType; }
			set { SetProperty(ref _confirmationType, value); }
		}


		/// <summary>
		/// Get-only, so Json.NET fills the collection created in the constructor.
		/// </summary>
		public ObservableCollection<CmsFormField> Fields { get; }

		private DateTime? _createDate;
		public DateTime? CreateDate
		{
			get { return _createDate; }
			set { SetProperty(ref _createDate, value); }
		}

		private string _createUsername;
		public string CreateUserName
		{
			get { return _createUsername; }
			set { SetProperty(ref _createUsername, value); }
		}

		private DateTime? _updateDate;
		public DateTime? UpdateDate
		{
			get { return _updateDate; }
			set { SetProperty(ref _updateDate, value); }
		}

		private string _updateUsername;
		public string UpdateUserName
		{
			get { return _updateUsername; }
			set { SetProperty(ref _updateUsername, value); }
		}

		public string FormTag { get; set; }


		/// <summary>
		/// Every field is validated with no early exit, so each field's IsValid is refreshed even
		/// after a failure; a form with no fields returns true.
		/// </summary>
		public bool Validate()
		{
			bool valid = true;

			foreach (var field in Fields)
			{
				field.Validate();
				if (!field.IsValid)
					valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Values are keyed by field UniqueID, so two fields that share an id make Dictionary.Add
		/// throw. SubmitDate is local machine time, not UTC.
		/// </summary>
		public CmsFormSubmitRequest CreateSubmitRequest()
		{
			var req = new CmsFormSubmitRequest
			{
				FormGuid = this.FormGuid,
				SubmitDate = DateTime.Now
			};

			foreach (var f in Fields)
			{
				// Values are stored as they are; Post's JSON serialization decides how they appear
				// on the wire.
				req.Values.Add(f.UniqueID, f.Value);
			}


			return req;
		}
	}

}
