/*
 * A piece of HTML content identified by a text tag and a language code, with all three values
 * stored through SetProperty. It has no owner and uses the base constructor.
 */
using System.Runtime.CompilerServices;

namespace DorvaLix.CMS.API.Data
{
    public class CmsText : CmsDataItem
    {
        private string _html;
        private string _languageCode;
        private string _textTag;

        public string Html
        {
            get { return _html; }
            set { SetProperty<string>(ref _html, value, nameof(Html)); }
        }

        public string LanguageCode
        {
            get { return _languageCode; }
            set { SetProperty<string>(ref _languageCode, value, nameof(LanguageCode)); }
        }

        public string TextTag
        {
            get { return _textTag; }
            set { SetProperty<string>(ref _textTag, value, nameof(TextTag)); }
        }
    }
}
