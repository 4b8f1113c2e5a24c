/*
 * Collects the actions for one element, returning an existing item instead of adding a duplicate
 * and tracking whether any secondary-priority item is present. Items are stored in insertion order
 * but sorted by ActionType value each time the list is enumerated, so foreach and
 * Actions(priority) see type order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaLix.Core;

namespace Elravan.Document.Interaction
{
    public class ActionItemList : IEnumerable<ActionItem>
	{
		private readonly List<ActionItem> _items = new List<ActionItem>();

		public string ElementTitle { get; set; }

		public bool HasSecondary { get; private set; }

		public int Count => _items.Count;

		public ActionItem AddAction(ActionTypes actionType, ActionPriorities priority, object data, params object[] formatArgs)
		{
			// The action type's description is the name template; if it holds a brace it is
			// formatted with formatArgs, or with data itself when no args are given, e.g. a
			// template with {0} and an email as data yields that email in the name.
			var actionName = actionType.GetDescription(null);
			if (actionName.IndexOf('{') >= 0)
			{
				if (formatArgs == null || formatArgs.Length == 0)
					actionName = string.Format(actionName, data);
				else
					actionName = string.Format(actionName, formatArgs);
			}

			// An item with the same type and equal data is returned as is, keeping its first
			// priority and name. Enumerating here also sorts _items.
			foreach (var i in this)
			{
				if (i.ActionType == actionType && Equals(i.Data, data))
				{
					return i;
				}
			}

			var item = new ActionItem()
			{
				ActionName = actionName,
				ActionType = actionType,
				Priority = priority,
				Data = data
			};			
			AddItem(item);
			return item;
		}

        public void AddAction(ActionItem item)
        {
            AddItem(item);
        }

		public void RemoveItemByActionType(ActionTypes actionType)
		{
			// Iterates a copy because RemoveItem changes _items during the loop.
			var items = _items.ToArray();
			foreach (var i in items)
			{
                if (i.ActionType == actionType)
                {
                    RemoveItem(i);
                }
			}
		}

        /// <summary>
        /// HasSecondary reflects each item's priority at the moment it is added here.
        /// </summary>
        private void AddItem(ActionItem item)
		{
			_items.Add(item);
			if (item.Priority == ActionPriorities.Secondary)
				this.HasSecondary = true;
		}

		public void RemoveItem(ActionItem item)
		{
			if (_items.Contains(item))
			{
				_items.Remove(item);

				if (item.Priority == ActionPriorities.Secondary)
				{
					// After a secondary item goes, the flag clears only when no other secondary
					// item remains.
					var match = _items.FirstOrDefault(a => a.Priority == ActionPriorities.Secondary);
					if (match == null)
						HasSecondary = false;
				}
			}
		}

		public IEnumerable<ActionItem> Actions(ActionPriorities priority)
		{
			return this.Where(a => a.Priority == priority);
		}

		public IEnumerator<ActionItem> GetEnumerator()
		{
			// Sorting happens in place on every enumeration; List.Sort is not stable, so items of
			// the same type may change order.
			_items.Sort(new ActionItemSorter());
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	class ActionItemSorter : System.Collections.Generic.IComparer<ActionItem>
	{
		public int Compare(ActionItem x, ActionItem y)
		{
			// Null items sort as NotSet.
			var i = (int)(x?.ActionType ?? ActionTypes.NotSet);
			var j = (int)(y?.ActionType ?? ActionTypes.NotSet);
			return i.CompareTo(j);
		}
	}
}
