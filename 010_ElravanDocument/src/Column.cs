/*
 * Lays out one column of a page. Fill walks the document's element list from a given index and
 * places each unplaced inline element, with its buddy chain, until one no longer fits or a stop
 * condition is met. Clean restacks element tops and moves ads beneath the listing or city they
 * belong to. AddContinuations inserts continued markers at the column's top or bottom and spreads
 * small leftover height as padding. Render shifts element positions from column-relative to page
 * coordinates once, then hands each element to the renderer. The page's CurrentCity and
 * SectionsOnPage are shared state that Fill updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elravan.Document.Drawing;

namespace Elravan.Document
{
	public class Column
		: Rectangle
	{
		#region .: Fields :.

		/// <summary>
		/// Created on first access through Elements. Null means nothing has been placed, which
		/// RemainingHeight and IsEmpty read without allocating the list.
		/// </summary>
		protected DataElementList _elements;
		#endregion

		/// <summary>
		/// Set after the first Render so the column's Left and Top are added to element positions
		/// only once.
		/// </summary>
		protected bool _rendered;


		#region .: Init :.

		/// <summary>
		/// Starts at the content top with the full content height and the column width, without a
		/// border. RevealElements shades the column gray.
		/// </summary>
		public Column(Page owner)
			: base(owner.Owner.Setup, owner.Owner.Setup.ContentHeight)
		{
			this.Owner = owner;
			if(owner.Owner.Options.RevealElements)
				this.BackgroundColor = Colors.Gray;
			this.Width = owner.Owner.Setup.ColumnWidth;
			this.Top = owner.Owner.Setup.ContentTop;
			this.BorderWidth = 0;
			this.BorderColor = Colors.None;
		}
		#endregion

		#region .: Properties :.

		public Page Owner { get; }

		public DataElementList Elements
		{
			get { return (_elements ?? (_elements = new DataElementList() { Capacity = 8 })); }
		}

		public override float Top
		{
			get { return base.Top; }
			// Moves the top while keeping the bottom at ContentTop + ContentHeight: with
			// ContentTop 50 and ContentHeight 700, setting Top to 150 gives Height 600.
			set
			{
				base.Top = value;
				this.Height = this.Owner.Owner.Setup.ContentHeight - (value - this.Owner.Owner.Setup.ContentTop);
			}
		}

		public float RemainingHeight
		{
			// Counts the paddings of placed elements. The NoPadding variant subtracts only content
			// heights, so it reports more room.
			get { return (_elements == null ? Height : Height - _elements.Height); }
		}

		public float RemainingHeightNoPadding
		{
			get { return (_elements == null ? Height : Height - _elements.HeightNoPadding); }
		}

		/// <summary>
		/// Both IsFirst and IsLast compare by reference against the page's column list.
		/// </summary>
		public bool IsFirst
		{
			get { return (this == this.Owner.Columns[0] ? true : false); }
		}

		public bool IsLast
		{
			get { return (this == this.Owner.Columns[this.Owner.Columns.Count - 1] ? true : false); }
		}

		public bool IsEmpty
		{
			get { return (_elements == null || _elements.Count == 0 ? true : false); }
		}

		/// <summary>
		/// True when the column opens partway through a city, meaning the first element after any
		/// leading large ads is not a State, City or Country heading. False for an empty column or
		/// one holding only large ads.
		/// </summary>
		public bool IsFirstElementAContinuationOfACity
		{
			get
			{
				if(this.Elements.Count == 0)
					return false;

				int firstNonProminentAd = this.IndexOfFirstNonAd;

				if(firstNonProminentAd == -1)
					return false;

				IDataElement firstElement = this.Elements[firstNonProminentAd];

				if(firstElement is State || firstElement is City || firstElement is Country)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Index of the first element that is not an ad at least MinInlineAdHeight tall; smaller
		/// ads count as content. Returns -1 when the column is empty or holds only such ads.
		/// </summary>
		protected int IndexOfFirstNonAd
		{
			get
			{
				for(int i = 0; i < this.Elements.Count; i++)
				{
					Advertisement ad = this.Elements[i] as Advertisement;

					if(ad != null && ad.AdHeight >= this.Owner.Owner.Setup.MinInlineAdHeight) continue;

					return i;
				}

				return -1;
			}
		}

		/// <summary>
		/// City of the first element that is not a large ad, a filler ad or a State heading; that
		/// CityOwner may itself be null. LastCity applies the same test scanning from the end.
		/// </summary>
		public City FirstCity
		{
			get
			{
				foreach(IDataElement datum in this.Elements)
				{
					Advertisement ad = datum as Advertisement;

					if(ad != null && (ad.AdHeight >= this.Owner.Owner.Setup.MinInlineAdHeight || ad.IsFiller == true)) continue;

					else if(datum is State) continue;

					return datum.CityOwner;
				}

				return null;
			}
		}

		public City LastCity
		{
			get
			{
				for(int i = this.Elements.Count - 1; i >= 0; i--)
				{
					IDataElement datum = this.Elements[i];
					Advertisement ad = datum as Advertisement;

					if(ad != null && (ad.AdHeight >= this.Owner.Owner.Setup.MinInlineAdHeight || ad.IsFiller == true)) continue;

					else if(datum is State) continue;

					return datum.CityOwner;
				}

				return null;
			}
		}
		#endregion

		#region .: Methods :.

		public override string ToString()
		{
			// Column number is one-based.
			return String.Format("Column {0} - Top: {1}; Height: {2}; (content ht: {3})", this.Owner.Columns.IndexOf(this) + 1, this.Top, this.Height, this.Owner.Owner.Setup.ContentHeight);
		}

		/// <summary>
		/// Places unplaced elements from document index start onward. Returns -1 when a stop
		/// condition is met or an unplaced non-inline, non-ad element is reached. Otherwise returns
		/// the index of the first element that did not fit, or a value at or past the list count
		/// when the scan ran out, so the caller can resume there.
		/// </summary>
		public int Fill(int start, IDataElement stopElement, StopElementTypes stopType)
		{
			DocumentElementList elements = this.Owner.Owner.Elements;

			for(; start < elements.Count; start++)
			{
				IDataElement element = elements[start];
				if(element.PlacedOn == null)
				{
					// An unplaced non-inline element that is not an ad ends the fill. Unplaced
					// non-inline ads are passed over and left unplaced here.
					if(!element.IsInline && !(element is Advertisement))
						return -1;

					if(!element.IsInline)
						continue;

					if(stopElement != null) // for interlacing and session by session.
					{
						switch(stopType)
						{
							// Stops when the element or any buddy in its chain is the stop
							// element.
							case StopElementTypes.ExactElement:
								if(element == stopElement)
									return -1;

								for(IDataElement buddy = element.Buddy; buddy != null; buddy = buddy.Buddy)
								{
									if(buddy == stopElement)
										return -1;
								}
								break;

							// Stops on reaching the stop element's city when that city shows
							// exactly its minimum number of listings, or when the next element
							// belongs to a later city.
							case StopElementTypes.KeepCityOpen:
								for(IDataElement buddy = element; buddy != null; buddy = buddy.Buddy)
								{
									if(buddy.CityOwner == stopElement.CityOwner)
									{
										if(buddy.CityOwner.MinChildCount == buddy.CityOwner.VisibleListings.Count || (start < elements.Count - 1 && elements[start + 1].CityOwner > stopElement.CityOwner))
											return -1;
									}
								}
								break;

							// Otherwise stops at the first element whose header sort key orders
							// after the stop element's.
							default:
								if(element.PageHeaderSort.CompareTo(stopElement.PageHeaderSort) > 0)
									return -1;
								break;
						}
					}

					float elementHeight = element.Height;

					City city;
					// A city heading becomes the page's CurrentCity. It is held back when a city
					// small enough for an empty page does not fit here, or when its minimum
					// children need more contiguous height than remains. None of these checks run
					// for the stop element itself.
					if((city = element as City) != null)
					{
						if(element != stopElement)
						{
							this.Owner.CurrentCity = city;
							if((this.Owner.CurrentCity.TotalHeightOfAllElements <= Owner.Owner.Setup.ContentHeightEmptyPage && !Owner.WillCityFit(this, Owner.CurrentCity)) || Owner.CurrentCity.TotalHeightOfMinChildren > this.Owner.RemainingContiguousHeight(this, true))
								return start;

							// Outside the last column the heading is also held back unless it and
							// its first buddy fit in the unpadded remaining height.
							if(!this.IsLast)
							{
								float extra = Owner.CurrentCity.Height + (Owner.CurrentCity.Buddy == null ? 0 : Owner.CurrentCity.Buddy.Height);
								if(extra > this.RemainingHeightNoPadding)
									return start;
							}
						}
					}
					else if(element is Advertisement add)
					{
						// An ad that WillAdFit rejects ends the fill at this index. An ad already
						// in the page's own element list is skipped without being placed in the
						// column.
						if(!this.Owner.WillAdFit(this, add))
							return start;

						if(this.Owner.Elements.Contains(add))
							continue;
					}

					// Checks the element alone against contiguous and column height, then the
					// element with its whole buddy chain, so Fill does not split a buddy chain.
					if(elementHeight > this.Owner.RemainingContiguousHeight(this, true) || elementHeight > this.RemainingHeightNoPadding || element.HeightWithBuddy > this.RemainingHeightNoPadding)
						return start;

					this.Elements.Add(element);

					// also add the buddies if present
					if(element.Buddy != null)
					{
						// Each buddy follows the element into the column and is marked placed.
						// Start advances once per buddy so the scan steps past that many list
						// entries.
						for(IDataElement buddy = element.Buddy; buddy != null; buddy = buddy.Buddy)
						{
							this.Elements.Add(buddy);

							// do this here because the buddy wouldn't be assigned otherwise
							if(buddy.CityOwner != null && !this.Owner.SectionsOnPage.Contains(buddy.CityOwner))
								this.Owner.SectionsOnPage.Add(buddy.CityOwner);

							buddy.PlacedOn = this;

							start++;
						}
					}

					// Ads get Left 0, relative to the column; Render adds the column's Left later.
					if(element is Advertisement) element.Left = 0;

					element.PlacedOn = this;

					// update the SectionsOnPage list with the element's city
					if(element.CityOwner != null && !this.Owner.SectionsOnPage.Contains(element.CityOwner))
						this.Owner.SectionsOnPage.Add(element.CityOwner);
				}
			}

			return start;
		}

		/// <summary>
		/// Zeroes the first element's top padding and restacks tops from 0 when the first element
		/// is not already at 0. Then it moves each ad that sits above its owning listing or city to
		/// just below it.
		/// </summary>
		public virtual void Clean()
		{
			if(this.Elements.Count == 0)
				return;

			this.Elements[0].PaddingTop = 0;
			if(this.Elements[0].Top != 0)
			{
				float top = 0;
				foreach(IDataElement cur in this.Elements)
				{
					cur.Top = top;
					top += cur.Height;
				}
			}

			// Iterates a snapshot because MoveAdBelow removes and reinserts ads in Elements.
			List<Advertisement> adRows = this.Elements.OfType<Advertisement>().ToList();
			foreach(Advertisement edcalAd in adRows)
			{
				// if the ad is inline then its parent is the listing
				if (edcalAd.PlacedOn == edcalAd.Parent.PlacedOn)
				{
					if (edcalAd.Top < edcalAd.Parent.Top)
						this.MoveAdBelow(edcalAd, edcalAd.Parent);
				}
				else
				{
					// the ad must be at the page bottom so its parent is the city
					if (edcalAd.PlacedOn == edcalAd.CityOwner.PlacedOn)
					{
						if (edcalAd.Top < edcalAd.CityOwner.Top)
							this.MoveAdBelow(edcalAd, edcalAd.CityOwner);
					}
				}
			}
		}

		/// <summary>
		/// Inserts a top marker when this column opens mid-city and a bottom marker when the next
		/// column does. When this column ends the page's content, it adds a page-bottom marker
		/// instead. Afterwards it spreads a small leftover gap as padding.
		/// </summary>
		public virtual void AddContinuations()
		{
			if(this.Elements.Count == 0)
				return;

			bool isLastColumn;

			if(this.IsFirstElementAContinuationOfACity)
			{
				City city = this.FirstCity;
				if(city != null)
				{
					CityContinuation continuation = this.Owner.Owner.ElementFactory.CreateCityContinuation(city, ContinuationTypes.ColumnTop);
					// Inserted after any leading large ads; Math.Max maps an index of -1 to 0.
					this.Elements.Insert(Math.Max(0, this.IndexOfFirstNonAd), continuation);
				}
			}

			if(!(isLastColumn = this.IsLast))
			{
				// A column counts as last when it really is last or when no other column on the
				// page has content.
				bool isTheOnlyColumnWithContent = true;
				foreach(Column col in this.Owner.Columns)
				{
					if(col != this && !col.IsEmpty)
					{
						isTheOnlyColumnWithContent = false;
						break;
					}
				}

				if(isTheOnlyColumnWithContent) isLastColumn = true;
			}

			if(!isLastColumn)
			{
				Column next = this.Owner.Columns[this.Owner.Columns.IndexOf(this) + 1];

				if(next.IsFirstElementAContinuationOfACity)
				{
					if(next.FirstCity != null)
					{
						CityContinuation continuation = this.Owner.Owner.ElementFactory.CreateCityContinuation(next.FirstCity, ContinuationTypes.ColumnBottom);
						this.Elements.Add(continuation);
					}
				}
			}
			else
			{
				City city = null;

				for(int i = this.Elements.Count - 1; i >= 0; i--)
				{
					city = this.Elements[i].CityOwner;
					if(city != null) break;
				}

				if(city != null && this.Owner.Owner.Elements.Count > 0)
				{
					// A page-bottom marker is added only when the document's element list starts
					// with an element of this city, or the city still has unplaced multi-column
					// ads.
					if(this.Owner.Owner.Elements[0].CityOwner == city || city.HasUnplacedMultiColumnAds == true)
						this.Elements.Add(this.Owner.Owner.ElementFactory.CreateCityContinuation(city, ContinuationTypes.PageBottom));
				}
			}

			if (this.Elements.Count > 1)
			{
				float extraHeightAvailable = this.Height - this.Elements.Height;

				// Justification runs only when the gap, in either direction, is within
				// MinFillerAdHeight. A negative gap shrinks paddings, which the padding setters
				// clamp at 0.
				if(this.Owner.Owner.Setup.MinFillerAdHeight >= Math.Abs(extraHeightAvailable))
				{
					// add the padding removed on the last element
					extraHeightAvailable += this.Elements[this.Elements.Count - 1].PaddingBottom;
					this.Elements[this.Elements.Count - 1].PaddingBottom = 0;

					// The gap is split into 2n-2 shares, at least 2. With 4 elements and 12 points
					// free, each share is 2. A share goes on the top of every element but the
					// first and on the bottom of every element, and then tops are restacked.
					float additionalHeight = extraHeightAvailable / Math.Max((this.Elements.Count * 2 - 2), 2);
					float top = 0;
					foreach(IDataElement rs in this.Elements)
					{
						if(rs != this.Elements[0])
							rs.PaddingTop += additionalHeight;

						rs.PaddingBottom += additionalHeight;
						rs.Top = top;
						top += rs.Height;
					}
				}
			}
		}

		/// <summary>
		/// Reinserts Ad right after ElementToMoveBelow; does nothing when Ad is null or either
		/// element is absent from this column.
		/// </summary>
		protected virtual void MoveAdBelow(Advertisement Ad, IDataElement ElementToMoveBelow)
		{
			if(Ad == null) return;

			int adIndex = this.Elements.IndexOf(Ad);
			if(adIndex == -1) return;

			int elementIndex = this.Elements.IndexOf(ElementToMoveBelow);
			if(elementIndex == -1) return;

			// bump up the elementIndex since the Ad will be removed
			if(adIndex > elementIndex) elementIndex++;

			// Example with the ad at 1 and the listing at 3: removal shifts the listing to 2, so
			// index 3 lands right after it. With the ad at 4 and the listing at 2, the bumped
			// index 3 is already right after it.
			this.Elements.Remove(Ad);

			if(elementIndex >= this.Elements.Count)
				this.Elements.Add(Ad);
			else
				this.Elements.Insert(elementIndex, Ad);

			// Tops are restacked only when the target is a listing whose HideAdReference returns
			// true.
			if(ElementToMoveBelow is Listing listing && listing.HideAdReference())
			{
				float top = 0;
				foreach(IDataElement cur in this.Elements)
				{
					cur.Top = top;
					top += cur.Height;
				}
			}
		}

		/// <summary>
		/// Runs the base rendering, then renders each element. Element positions are offset by the
		/// column's Left and Top only on the first call, so later calls redraw in the same place.
		/// </summary>
		public override void Render(DocumentRenderer renderer)
		{
			base.Render(renderer);

			if(_elements != null)
			{
				foreach(IDataElement element in this.Elements)
				{
					if(!_rendered)
					{
						element.Left += this.Left;
						element.Top += this.Top;
					}

					renderer.RenderElement(element);
				}
			}

			_rendered = true;
		}
		#endregion
	}
}
