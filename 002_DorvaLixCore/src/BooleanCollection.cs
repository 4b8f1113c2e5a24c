using System;
using System.Linq;

namespace DorvaLix.Core
{
    /// <summary>
    /// A nullable boolean collection that holds the binding one or more NameValueItem
    /// records which hold the Value and the Text representation of a nullable bool.
    /// 
    /// This class makes 'boolean combo boxes' in WPF really easy!
    /// </summary>
    [Serializable]
    public class BooleanCollection : ObservableCollectionExtended<NameValueItem>
    {

        /// <summary>
        /// This collection is designed to allow easy databinding for a single value bool
        /// Boolean, BooleanNullable, Null where each state is represented by a text
        /// field such as "not specified" or empty (represented in EmptyText or blank.
        /// </summary>
        public BooleanCollection(string trueText = null, string falseText = null, 
                                 string nullText = null, bool trackItemPropertyChanged = false)
        {
            // Tracking is set before the items are added, so InsertItem subscribes them from the
            // start.
            TrackItemPropertyChanged = trackItemPropertyChanged;

            // The null item is only added when nullText is passed, and it then comes first; true
            // and false fall back to Boolean.TrueString and FalseString.
            if (nullText != null)
            {
                this.Add(new NameValueItem { Value = null, Name = nullText });
            }
            this.Add(new NameValueItem { Value = true, Name = trueText ?? Boolean.TrueString });
            this.Add(new NameValueItem { Value = false, Name = falseText ?? Boolean.FalseString });
        }



        /// <summary>
        /// Property that just returns the selected value from the selected item
        /// Also allows setting the selected value
        /// </summary>
        public bool? SelectedValue
        {
            get
            {
                return SelectedItem?.Value;
            }
            set
            {
                // Setting a value that matches no item makes SelectedItem null.
                if (SelectedItem?.Value != value)
                {
                    SelectedItem = this.FirstOrDefault(i => i.Value == value);

                    // The SelectedItem setter has already raised SelectedItemChanged, so this
                    // second call raises it again.
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs ("SelectedValue"));
                    OnSelectedItemChanged();
                }
            }
        }

    }


    /// <summary>
    /// This class implements a nullable boolean item suitable for combo boxes.
    /// </summary>
    [Serializable]
    public class NameValueItem
    {
        /// <summary>
        /// Nullable bool value
        /// </summary>
        public bool? Value { get; set; }

        /// <summary>
        /// The name of the value displayed in the UI
        /// </summary>
        public string Name { get; set; }
    }
}
