/*
 * Holds documents of one type in a sorted observable collection and remembers every removed or
 * cleared item, so that Save can delete those from the Couchbase Lite database before it writes
 * each remaining item back. Server query rows become items by reading the property named after the
 * item class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Couchbase.Lite;
using Couchbase.Query;
using DorvaLix.Core;
using Newtonsoft.Json.Linq;

namespace DorvaLix.Couchbase
{
	public class DocumentCollection<T> : SortedObservableCollection<T> where T : DocumentBase
	{
		private List<T> _removedItems;

		public DocumentCollection(IComparer<T> comparer = null) : base(comparer)
		{
		}

		public async Task AddQueryResults(IQueryResult<object> result)
		{
			var typeName = typeof(T).Name;

			await foreach (var row in result.Rows)
			{
				// A row is used only if it nests the document under the class name, e.g. {"Order":
				// {...}} when T is Order; other rows are skipped.
				if (row is JObject jrow && jrow.ContainsKey(typeName))
				{
					var jItem = jrow.GetValue(typeName) as JObject;

					if (jItem != null)
						Add(jItem.ToObject<T>());
				}
			}
		}

		protected List<T> RemovedItems
		{
			get
			{
				if (_removedItems == null)
					_removedItems = new List<T>();

				return _removedItems;
			}
		}

		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so Save can still delete its stored document.
			RemovedItems.Add(this[index]);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			if (Items.Count > 0)
				RemovedItems.AddRange(Items);

			base.ClearItems();
		}

		public virtual void Load(DatabaseBase database)
		{
		}

		public virtual void Save(DatabaseBase database)
		{
			// Only delete items on save, the revision ID does
			// not exist yet until the document is saved.
			if (_removedItems != null)
			{
				// Deletions run first; items absent from the database or reported NotFound are
				// skipped, and any other error stops the save before anything is written.
				foreach (var item in _removedItems)
				{
					try
					{
						var doc = database.Database.GetDocument(item.Id);
						if (doc != null)
							database.Database.Delete(doc);
					}
					catch (CouchbaseLiteException ex)
					{
						switch (ex.Error)
						{
							// The document may have been deleted elsewhere
							case CouchbaseLiteError.NotFound:
								break;

							default:
								throw;
						}
					}
				}
			}

			foreach (var item in this)
				database.Database.Save(item.ToDocument());
		}

		public virtual void AddItems(IEnumerable<T> items)
		{
			// Each Add raises its own change event; BlockReentrancy would make Add throw here
			// whenever two or more handlers listen.
			foreach (var item in items)
			{
				Add(item);
			}
		}

		public virtual T FindById(Guid? id)
		{
			if (id != null)
			{
				foreach (var item in this)
				{
					var rowId = item.RowId;
					// The nullable id is boxed to a Guid here, so a match needs equal values.
					if (rowId.Equals(id))
					{
						return item;
					}
				}
			}

			return null;
		}
	}
}
