/*
 * One placeholder of a CmsTemplate, holding a name, the text shown for it, a property name and a
 * value. Each is stored through SetProperty together with the property's name. There is no
 * parameterless constructor, so a template, or null, must be passed at creation.
 */
using DorvaLix.Core;
using System.Runtime.CompilerServices;

namespace DorvaLix.CMS.API.Data
{
    public class CmsTemplatePlaceholder : CmsDataItemOwned<CmsTemplate>
    {
        #region Fields
        private string _name;
        private string _text;
        private string _propertyName;
        private string _value;
        #endregion

        #region Constructor

        public CmsTemplatePlaceholder(CmsTemplate owner)
            : base(owner)
        {
        }

        #endregion
        #region Properties
        public string PlaceholderName
        {
            get { return _name; }
            set { SetProperty<string>(ref _name, value, nameof(PlaceholderName)); }
        }

        public string PlaceholderText
        {
            get { return _text; }
            set { SetProperty<string>(ref _text, value, nameof(PlaceholderText)); }
        }

        public string PropertyName
        {
            get { return _propertyName; }
            set { SetProperty<string>(ref _propertyName, value, nameof(PropertyName)); }
        }

        public string Value
        {
            get { return _value; }
            set { SetProperty<string>(ref _value, value, nameof(Value)); }
        }
        #endregion
    }
}
