using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DorvaLix.Core
{
    /// <summary>
    /// A custom observable collection that allows for easy data binding in the UI
    /// where the list interraction is driven by a 'selected item' object and also allows
    /// easy assignment of all items via an IEnumerable<T>
    /// 
    /// You can:
    /// list.AddRange()
    /// list.TrackDeletedItems
    /// list.DeletedItems
    /// list.TrackItemPropertyChanged
    /// list.SelectedItem            
    /// list.SelectedItemChanged   (Event)                   
    /// 
    /// See:
    /// EnumItem<T>, EnumCollection<T>, BooleanCollection
    /// </summary>
    [Serializable]
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        public ObservableCollectionExtended()
        { }

        public ObservableCollectionExtended(IEnumerable<T> list)
            : base(list)
        { }

        public ObservableCollectionExtended(List<T> list)
            : base(list)
        { }

        public event EventHandler SelectedItemChanged;
        protected void OnSelectedItemChanged()
        {
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Holds reference to the selected entity
        /// </summary>
        private T _selectedItem = default(T);

        /// <summary>
        /// Selected time for this list. This property tracks the selected value.
        /// They have the values as well as the list of values in it to simplify
        /// data binding that requires both the selected item and list.
        /// </summary>        
        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Only items that derive from BindableBase get their IsSelected flag synced; other
                // item types are left unchanged.
                foreach (var item in this.OfType<BindableBase>())
                {
                    item.IsSelected = item.Equals(value);
                }

                _selectedItem = value;

                OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
                // The event is raised on every set, even when the new value is the same item or is
                // not in the list.
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// If true indicates whether any items that are removed from the collection
        /// are reuturned in the DeletedObjects collection. Only tracks items that are removed
        /// with .Remove() or a databound methods like DataGrid Remove which call remove
        /// on the list.
        /// 
        /// Note: You can call Clear() but it won't record items in the collection
        /// since Clear doesn't actually call Remove() and clears the List<> collection.
        /// </summary>
        public bool TrackDeletedItems { get; set; }


        /// <summary>
        /// List of Deleted objects when TrackDeletedItems is true
        /// </summary>
        public List<T> DeletedItems { get; protected set; }


        private bool _trackItemPropertychanged = false;
        /// <summary>
        /// Optional setting that allows tracking item changes for all items in the list
        /// by tracking the INotifyPropertyChanged of the child items.
        /// </summary>
        public bool TrackItemPropertyChanged
        {
            get
            {
                return _trackItemPropertychanged;
            }
            set
            {
                // Handlers are only attached or detached when the setting changes, which stops an
                // item from being subscribed twice.
                if (_trackItemPropertychanged != value)
                {
                    foreach (T item in this)
                    {
                        var notify = item as INotifyPropertyChanged;
                        if (notify != null)
                        {
                            if (value)
                                notify.PropertyChanged += Item_PropertyChanged;
                            else
                                notify.PropertyChanged -= Item_PropertyChanged;
                        }
                    }
                }

                _trackItemPropertychanged = value;
            }
        }



        private bool _inAddRange;

        /// <summary>
        /// Facility to load the list from another 
        /// </summary>
        /// <param name="items"></param>
        public virtual void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;

            // CheckReentrancy throws if a CollectionChanged handler is modifying the list; the
            // finally block resets the flag if adding an item throws.
            try
            {

                // Just track one event firing
                CheckReentrancy();
                _inAddRange = true;

                foreach (T item in items)
                {
                    // While _inAddRange is set, the per-item events from base.Add are suppressed
                    // by the overrides below.
                    base.Add(item);
                }

                // The flag is cleared before the summary events, or the overrides would suppress
                // them as well.
                _inAddRange = false;

                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                // A single Add event carries the added items and where they start.
                var added = items.ToList();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, Count - added.Count));
            }
            finally
            {
                _inAddRange = false;
            }
        }




        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            if (TrackItemPropertyChanged)
            {
                var notify = item as INotifyPropertyChanged;
                if (notify != null)
                {
                    notify.PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            // DeletedItems is created on the first removal, so it stays null until something is
            // removed while tracking is on.
            if (TrackDeletedItems)
            {
                if (DeletedItems == null)
                    DeletedItems = new List<T>();

                DeletedItems.Add(this[index]);
            }

            if (TrackItemPropertyChanged)
            {
                // The handler is detached before the item leaves, so a removed item no longer
                // raises ItemPropertyChanged.
                var notify = this[index] as INotifyPropertyChanged;
                if (notify != null)
                {
                    notify.PropertyChanged -= Item_PropertyChanged;
                }
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Clear does not go through RemoveItem. Turning tracking off for the clear detaches
            // every item's handler through the setter, and the empty list then tracks as before.
            var track = TrackItemPropertyChanged;
            TrackItemPropertyChanged = false;
            base.ClearItems();
            TrackItemPropertyChanged = track;
        }

        // Suppress these events so we don't double fire the event operations
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_inAddRange == false)
                base.OnCollectionChanged(e);
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_inAddRange)
                base.OnPropertyChanged(e);
        }

        public event PropertyChangedEventHandler ItemPropertyChanged;
        protected virtual void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnItemPropertyChanged(sender, e);
        }
        protected void OnItemPropertyChanged(object item, PropertyChangedEventArgs args)
        {
            // The event is only forwarded while tracking is on.
            if (TrackItemPropertyChanged)
            {
                ItemPropertyChanged?.Invoke(item, args);
            }
        }
    }
}
