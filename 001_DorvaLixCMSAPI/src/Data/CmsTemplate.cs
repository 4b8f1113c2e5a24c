/*
 * Describes a message template: a tag, a name, an email subject and body, a system flag, an
 * optional parent template ID and a description, each stored through SetProperty. The placeholder
 * list is created in the constructor with this template as owner and is exposed get-only. The list
 * instance therefore stays fixed for the template's life, while its contents can change.
 */
using DorvaLix.Core;
using System.Runtime.CompilerServices;

namespace DorvaLix.CMS.API.Data
{
    public class CmsTemplate : CmsDataItem
    {
        #region Fields
        private string _tag;
        private string _name;
        private string _emailSubject;
        private string _emailBody;
        private bool _isSystem;
        private int? _parentTemplateId;
        private string _description;
        #endregion

        #region Constructor
        public CmsTemplate()
            : base()
        {
            // Created here so that Placeholders is not null after construction.
            Placeholders = new CmsTemplatePlaceholderList(this);
        }
        #endregion
        
        #region Properties
        public CmsTemplatePlaceholderList Placeholders { get; }

        public string TemplateTag
        {
            get { return _tag; }
            set { SetProperty<string>(ref _tag, value, nameof(TemplateTag)); }
        }

        public string TemplateName
        {
            get { return _name; }
            set { SetProperty<string>(ref _name, value, nameof(TemplateName)); }
        }

        public string EmailSubject
        {
            get { return _emailSubject; }
            set { SetProperty<string>(ref _emailSubject, value, nameof(EmailSubject)); }
        }

        public string EmailBody
        {
            get { return _emailBody; }
            set { SetProperty<string>(ref _emailBody, value, nameof(EmailBody)); }
        }

        public bool IsSystem
        {
            get { return _isSystem; }
            set { SetProperty<bool>(ref _isSystem, value, nameof(IsSystem)); }
        }

        public int? ParentTemplateId
        {
            get { return _parentTemplateId; }
            set { SetProperty<int?>(ref _parentTemplateId, value, nameof(ParentTemplateId)); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty<string>(ref _description, value, nameof(Description)); }
        }
        #endregion
    }
}
