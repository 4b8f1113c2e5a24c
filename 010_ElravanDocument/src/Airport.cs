/*
 * Shows an airport as a city-like entry that uses the airport name as its text and the call
 * letters in parentheses as its county. Its state comes from the owner element, whether that is a
 * country or a state.
 */
using Elravan.API.Data;
using Elravan.Document.Drawing;

namespace Elravan.Document
{
	public class Airport : City
	{
		protected readonly IDataElement _owner;
		public Airport(Document document, IAirport dataItem, Group group = null, IDataElement owner = null) : base(document, dataItem, group, null, false)
		{
			this._owner = owner;
			this.ItemText = dataItem.AirportName;
			this.County = $"({dataItem.CallLetters})";
			// Populate runs after the name and call letters are set, and the top padding is
			// cleared afterwards.
			this.Populate(document, group);
			// the gap is part of each airport
			this.PaddingTop = 0f;
		}
		/// <summary>
		/// Height is the sum of the padding and the height of the drawing elements.
		/// </summary>
		public override float Height => this.PaddingTop + this.DrawingElements.Height + this.PaddingBottom;
		public override string ItemText { get; }
		public override string County { get; }

		/// <inheritdoc/>
		public override IState StateOwner =>
			(this._owner as Country)?.StateOwner ?? (this._owner as State)?.DataItem;
	}
}
