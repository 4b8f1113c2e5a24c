/*
 * Holds a city's advertisements, with no duplicates. It sums their stacked heights, total or not
 * yet placed, and tells whether an unplaced full-page ad remains. Multi-column ads can be removed
 * only once something has placed them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elravan.API.Data;

namespace Elravan.Document
{
	public class AdvertisementList : List<Advertisement>
	{
		public AdvertisementList(City Owner)
		{
			this._owner = Owner;
		}
		protected City _owner;

		// what's the total height of the ads in this list?
		public float TotalHeight => this.Cast<Advertisement>().Select(a => a.TotalHeight).Sum();

		/// <summary>
		/// Sums only the ads that have no placement yet.
		/// </summary>
		public float UnplacedHeight => this.Cast<Advertisement>().Where(a => a.PlacedOn == null).Select(a => a.TotalHeight).Sum();

		public bool UnplacedFullPageExists
		{
			get
			{
				return this.FirstOrDefault(x => x.PlacedOn == null && x.IsFullPage) != null;
			}
		}
		/// <summary>
		/// These methods hide the base ones, so the checks apply only when called through this
		/// type; an ad already present is ignored.
		/// </summary>
		public new void Add(Advertisement Item)
		{
			if (this.Contains(Item))
				return;
			base.Add(Item);
		}

		public new void Remove(Advertisement Item)
		{
			// multicolumn items cannot be removed until they've been placeds
			if (Item.AdWidth == AdWidths.Two || Item.AdWidth == AdWidths.Three)
				if (Item.PlacedBy == null)
					throw new Exception($"AD HAS NOT BEEN PLACED: {Item}");

			// Single-column ads are removed whether or not they have been placed.
			base.Remove(Item);
		}
	}
}
