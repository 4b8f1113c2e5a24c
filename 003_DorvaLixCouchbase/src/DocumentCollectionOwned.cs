/*
 * A sorted document collection that sets the collection's owner on each inserted item, so children
 * point back to the document that holds them.
 */
using System.Collections.Generic;
using Couchbase.Lite;
using DorvaLix.Core;

namespace DorvaLix.Couchbase
{
	public class DocumentCollectionOwned<O, T> :
		DocumentCollection<T> where O : DocumentBase where T : DocumentBaseOwned<O>
	{
		public DocumentCollectionOwned(O owner, IComparer<T> comparer = null) : base(comparer)
		{
			Owner = owner;
		}

		public O Owner { get; }

		protected override void InsertItem(int index, T item)
		{
			item.Owner = Owner;
			base.InsertItem(index, item);
		}
	}
}
