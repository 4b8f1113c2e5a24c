using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using static System.Reflection.IntrospectionExtensions;

namespace DorvaLix.Core
{
	[System.Serializable]
	public class SortedObservableCollection<T> : ObservableCollectionExtended<T>
	{

		public IComparer<T> Comparer { get; }

		public SortedObservableCollection(IComparer<T> comparer = null, string keepInOrderProperty = null)
		{
			Comparer = comparer;
			if (!string.IsNullOrWhiteSpace(keepInOrderProperty))
				KeepInOrderProperty = typeof(T).GetProperty(keepInOrderProperty);
		}

		PropertyInfo KeepInOrderProperty { get; }

		/// <summary>
		/// With a comparer, the item is inserted before the first element that does not compare
		/// lower, so equal items go after existing ones.
		/// </summary>
		public void Add(T item)
		{
			if (Comparer == null)
			{
				base.Add(item);
				return;
			}
			var i = 0;
			while ((i < Count) && (Comparer.Compare(this[i], item) < 0))
				i++;
			InsertItem(i, item);
		}

		/// <summary>
		/// With a comparer, the requested index is ignored so that sort order is kept.
		/// </summary>
		public new void Insert(int index, T item)
		{
			if (Comparer == null)
			{
				base.Insert(index, item);
				return;
			}
			Add(item);
		}

		/// <summary>
		/// Every insert, remove and move renumbers the order property, so values stay 1..Count with
		/// no gaps.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Resequence();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Resequence();
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			base.MoveItem(oldIndex, newIndex);
			Resequence();
		}

		/// <summary>
		/// KeepInOrderProperty must be an Integer value. This sorts the list so the lowest value item with
		/// KeepInOrderProperty comes first, like a List. Duplicate values are not assured.
		/// </summary>
		public void Resequence()
		{
			if (KeepInOrderProperty == null)
				return;
			var order = 1;
#pragma warning disable IDE0039 // Use local function
			// Sorting uses the current property values. The sort is stable, so tied values keep
			// collection order before being renumbered.
			Func<T, object> sortFunction = i => KeepInOrderProperty.GetValue(i, null);
#pragma warning restore IDE0039 // Use local function
			foreach (var item in this.OrderBy(sortFunction).ToList())
				KeepInOrderProperty.SetValue(item, order++);
		}

		/// <summary>
		/// Moves an item up or down within KeepInOrderProperty.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="up"></param>
		public void MoveItemUpDown(T item, bool up)
		{
			// Validate
			if (KeepInOrderProperty == null)
				throw new ArgumentNullException(nameof(KeepInOrderProperty));
			if (item == null)
				return;

			// Get the index of the item being moved
			var oldItemIndex = IndexOf(item);
			// The order property must hold an int, or this cast throws.
			var myOrder = (int)KeepInOrderProperty.GetValue(item, null);
			if ((up) && (myOrder <= 1))
				return;
			// Order values run from 1 to Count after Resequence, so the first item cannot move up
			// and the last item cannot move down.
			if ((!up) && (myOrder >= Count))
				return;

			/* Get the order of the record being taken over */
			var item2Order = myOrder + (up ? -1 : 1);
			// The boxed int is compared with Equals, so the property type must be exactly int for
			// a neighbour to be found.
			var item2 = this.FirstOrDefault(i => KeepInOrderProperty.GetValue(i, null).Equals(item2Order));
			if (item2 == null)
				return;
			var item2OldIndex = IndexOf(item2);

			// Now swap the two items in order
			KeepInOrderProperty.SetValue(item2, myOrder);
			KeepInOrderProperty.SetValue(item, item2Order);
			Resequence();

			// Fire off COLLECTION CHANGED events to update the UI
			var item1Index = IndexOf(item);
			var item2Index = IndexOf(item2);
			// Two Move notifications are raised, one per swapped item, because the swap changes
			// order values without raising any collection event of its own.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item,
				item1Index, oldItemIndex));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item2,
				item2Index, item2OldIndex));
		}
	}
}
