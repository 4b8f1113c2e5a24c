using System;
using System.ComponentModel;
using System.Linq;

namespace DorvaLix.Core
{
    /// <summary>
    /// A collection that supports easy databinding for Enum types *and* retrieving Enum.Description
    /// attribute values from Enums via the localized and non-localized Attribute even for UI display.
    /// 
    /// Use this collection when you want to databind list.SelectedItem and the many UI elements that
    /// support DependencyProperty bindings.
    /// 
    /// Display Values:
    /// Generate an enum for your type. example:
    /// public enum WorkItemStatusMode
    /// {
    ///     [LocalizedDescription("Open","enUS;deDE")]
    ///     Open,
    ///     [LocalizedDescription("In Progress","enUS; deDE")]
    ///     InProgress,
    ///     [LocalizedDescription("Closed","enUS; deDE)]
    ///     Closed
    /// }
    /// Note multiple languages are supported per:
    /// 
    /// [LocalizedDescription("Inactive","enUS")
    /// [LocalizedDescription("Inaktiv","deDE")]
    ///     
    /// The enum display values are retrieved with this:
    ///       WorkItemStatusMode.InProgress.GetDescription();
    /// 
    /// This code looks for localization values and then defaults to returning the
    /// un-localized description text.
    /// 
    /// DataBinding for Combobox:
    /// list = new EnumCollection<WorkItemStatusMode>();
    /// list.SelectedValue = WorkItemStatusMode.Open;
    /// 
    /// comboBox.ItemsSource = list;
    /// comboBox.SelectedItem = list.SelectedItem;   // stored object is EnumItem;
    ///                                              // of type WorkItemStatusMode
    /// 
    /// -or-
    /// 
    /// comboBox.ItemsSource = list;
    /// comboBox.SelectedValuePath = "Value";        // of type WorkitemMode
    /// comboBox.DisplayMemberPath = "Description";
    /// comboBox.SelectedValue = list.SelectedValue; // WorkItemStatusMode
    ///
    /// </summary>
    [Serializable]
    public class EnumCollection<T> : ObservableCollectionExtended<EnumItem<T>> where T : Enum
    {
        /// <summary>
        /// Initializes an enumeration with an optional 'non-existant' first item
        /// </summary>
        /// <param name="includeNotSet">Optional - adds a null enum to the top of the collection</param>
        /// <param name="notSetText">Optional text description - by default it shows blank</param>
        public EnumCollection(bool includeNotSet = true, string notSetText = null, bool trackItemPropertyChanged = false)
        {
            TrackItemPropertyChanged = trackItemPropertyChanged;

            // includeNotSet and notSetText are handed to EnumHelper.ToItems in swapped order
            // compared with this constructor.
            var items = EnumHelper.ToItems<T>(notSetText, includeNotSet);
            foreach (var item in items)
            {
                Add(item);
            }
        }



        /// <summary>
        /// Property that just returns the selected value from the selected item
        /// </summary>
        public T SelectedValue
        {
            get
            {
                if (SelectedItem == null)
                    return default(T);

                return SelectedItem.OriginalValue;
            }
            set
            {
                // first look if items are actually in the collection
                SelectedItem = this.FirstOrDefault(i => i.OriginalValue.Equals(value));

                // if this is not a value in the list don't select it
                foreach (var item in this)
                {
                    // This sets IsSelected on every item, comparing by reference against the
                    // chosen item, alongside what the SelectedItem setter already does.
                    item.IsSelected = item == SelectedItem;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("SelectedValue"));
            }
        }

        /// <summary>
        /// Indexer that looks up an enum item based on the passed value
        /// </summary>
        public EnumItem<T> this[T value]
        {
            get
            {
                foreach (var item in this)
                {
                    // Returns the first match, or null when the value has no item.
                    if (value.Equals(item.OriginalValue))
                        return item;
                }

                return null;
            }
        }
    }
}
