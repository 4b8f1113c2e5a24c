/*
 * A layout element for one state built from its IState data: a rule above, then the upper-cased
 * state name, then a rule below. The name is a fixed 52.5-high box in compact-city groups or when
 * there is no association text; otherwise it is shrunk to fit and the association text follows as
 * centered bold paragraphs. The element also supplies page header text and label, resets the
 * document's city counter when rendered, and offers email, website and fax actions parsed from the
 * association text.
 */
using System.Collections.Generic;

using Elravan.API.Data;
using Elravan.Document.Drawing;
using System.Threading.Tasks;
using Elravan.Document.Interaction;

namespace Elravan.Document
{
	/// <summary>
	/// Represents an geographic area
	/// </summary>
	public class State : DataElement<IState>
	{
		protected Document _doc;
		protected Group _group;
		protected ICountry _country;
		protected readonly TextBox _name;
        protected List<TextBox> _assnItems;

		/// <summary>
		/// Constructs a new instance of the State class for the specified state object and Document that will contain the state
		/// </summary>
		/// <param name="document">The Document tht the state will be constructed into</param>
		/// <param name="item">The state data object the state is based on</param>
        public State(Document document, IState item, ICountry country, Group group = null) : base(document, item)
        {
			_doc = document;
			_group = group;
			_country = country;

            // A null item stops construction after storing the references, so no lines or text are
            // added.
            if (item == null)
                return;

			// With neither a name nor an association the state is hidden and receives no drawing
			// elements.
			if (string.IsNullOrWhiteSpace(item.StateName) && string.IsNullOrWhiteSpace(item.StateAssn))
			{
				Visible = false;
				return;
			}

			// Three units of padding sit above the element and below the top rule; the closing
			// rule mirrors this.
			PaddingTop = 3;
			AddLine(document).PaddingBottom = 3;

            // The factory's box must accept a Height assignment, since a plain TextBox throws when
            // its height is set.
            if (group != null && group.DataItem.CompactCities())
            {
                _name = document.ElementFactory.CreateTextBox(item.StateName.ToUpper(), true);
                _name.Font = document.Setup.StateNameFont;
                _name.HorizontalAlignment = HorizontalAlignments.Center;
                _name.VerticalAlignment = VerticalAlignments.Middle;
                _name.Height = 52.5f;
				DrawingElements.Add(_name);
			}

			else if (string.IsNullOrWhiteSpace(item.StateAssn))
			{
                // TextBoxSpecificHeight keeps the 52.5 height instead of measuring the text.
                _name = new TextBoxSpecificHeight(item.StateName.ToUpper(), document.Setup) {
                    Font = document.Setup.StateNameFont,
                    HorizontalAlignment = HorizontalAlignments.Center,
                    VerticalAlignment = VerticalAlignments.Middle,
                    Height = 52.5f
                };
				DrawingElements.Add(_name);
			}

			else
			{
				// The name shrinks to fit only when it has no spaces; null paragraph entries are
				// left out of _assnItems.
				_name = AddText(document, item.StateName.ToUpper(), document.Setup.StateNameFont, HorizontalAlignments.Center, VerticalAlignments.Top);
				_name.AdjustFontSizeUntilTextFits();


				_assnItems = new List<TextBox>();
				foreach (var assn in AddParagraph(document, item.StateAssn, this.Width, document.Setup.FontBold, HorizontalAlignments.Center, VerticalAlignments.Top))
				{
					if (assn != null)
						_assnItems.Add(assn);
				}
			}

			AddLine(document).PaddingTop = 3;
			PaddingBottom = 3;
        }

		public string DisplayName => _name?.Text;

		/// <summary>
		/// Shows the abbreviation unless long header titles are enabled.
		/// </summary>
		public override string PageHeaderText
		{
			get
			{
				if (_doc.Options.UseLongHeaderTitles == false)
					return this.DataItem.StateAbbr;

				return this.DataItem.StateName;
			}
		}

		/// <summary>
		/// Order of choice: a group whose header does not show cities gives its book name; a
		/// non-default country gives its name when its header has more than one column, otherwise
		/// Int'l or International by title length; failing both, the state abbreviation or full
		/// name.
		/// </summary>
		public override string PageHeaderLabel
		{
			get
			{
				if (_group != null &&
					(_group.DataItem.PageHeaderShowsCities() == false))
				{
					return _group.DataItem.BookName;
				}
				else if (_country.IsDefault == false)
				{
					if (_country.BookHeaderColumnCount > 1)
					{
						return this._country.CountryName;
					}
					else if (_doc.Options.UseLongHeaderTitles == false)
					{
						return "Int'l";
					}
					else
					{
						return "International";
					}
				}

				if (_doc.Options.UseLongHeaderTitles == false)
					return this.DataItem.StateAbbr;

				return this.DataItem.StateName;
			}
		}

		public override void Render(DocumentRenderer renderer)
		{
			// The counter restarts before the base renders, so city numbering starts again under
			// each state.
			renderer.Document.CityNumber = 0;
			base.Render(renderer);
		}

		public override string ToString()
		{
			return $"State: {_name?.Text}";
		}


        public override async Task<ActionItemList> GetActionsAsync(Document document)
        {
            var items = new ActionItemList
            {
                ElementTitle = _name.Text + " State Association"
            };

            if (!string.IsNullOrWhiteSpace(this.DataItem?.StateAssn))
            {
                // Line breaks become spaces so the space-splitting helpers see separate words.
                var text = DataItem.StateAssn.Replace("\r\n", " ");
                foreach (var email in TextHelpers.GetEmailsFromString(text))
                {
                    items.AddAction(ActionTypes.Email, ActionPriorities.Secondary, email);
                }
                foreach (var website in TextHelpers.GetWebsitesFromString(text))
                {
                    items.AddAction(ActionTypes.Website, ActionPriorities.Primary, website);
                }
                foreach (var fax in TextHelpers.GetFaxesFromString(text))
                {
                    // Faxes reuse the phone action with a relabelled name; a fax equal to an
                    // existing phone item's data renames that item.
                    items.AddAction(ActionTypes.Phone, ActionPriorities.Secondary, fax).ActionName = "Send Fax to " + fax;
                }
            }

            await Task.CompletedTask.ConfigureAwait(false);
            return items;
        }



	}
}
