/*
 * Defines the contract for items laid out in a document. Each data element carries a
 * DrawingElementList, its position, size and padding, and a DataElementFlags bit set for states
 * such as visibility, inline placement and selection. It also exposes page header text, the owning
 * city and state, an optional buddy element, and an asynchronous list of interactive actions for a
 * given Document.
 */
using System;
using System.Collections.Generic;
using Elravan.Document.Drawing;
using Elravan.API.Data;
using System.Threading.Tasks;

namespace Elravan.Document
{
	/// <summary>
	/// Each value is a distinct bit, so several flags combine with | and are tested with &amp;.
	/// </summary>
	[Flags]
	public enum DataElementFlags
	{
		IsVisible = 0x0001,
		IsInline = 0x0002,
		RenderInParagraphs = 0x0004,
		HasBeenRenderedOnce = 0x0010,
		IsSelected = 0x0100,
        IsImportant = 0x0200,
		IsTransparent = 0x0400
	}

	/// <summary>
	/// Interface for elements in document
	/// </summary>
	public interface IDataElement
	{
		bool HasDrawingElements { get; }

		DrawingElementList DrawingElements { get; }

		DataElementFlags Flags { get; set; }

		bool HasAttributes { get; }

		float Top { get; set; }

		float Left { get; set; }

		float Width { get; set; }

		float Height { get; }

		float HeightNoPadding { get; }

		float PaddingTop { get; set; }

		float PaddingTopOriginal { get; }

		float PaddingBottom { get; set; }

		float PaddingBottomOriginal { get; }

		float TotalHeight { get; }

		float HeightWithBuddy { get; }

		/// <summary>
		/// Holds which variable type that this data element is currently placed on in a column, or null if not yet placed on a column.
		/// </summary>
		object PlacedOn { get; set; }

		bool DoesFit(float Height, List<IDataElement> Buffer);

		string PageHeaderSort { get; }

		string PageHeaderText { get; }

		string PageHeaderLabel { get; }

		City CityOwner { get; }

		IState StateOwner { get; }

		bool IsInline { get; }

		bool IsSelected { get; set; }

		bool IsTransparent { get; }

		IDataElement Buddy { get; set; }

		bool Visible { get; set; }

		bool RenderInParagraphs { get; }

		void Render(DocumentRenderer renderer);

        Guid? DataItemId { get; }

        Dictionary<string, string> Attributes { get; }

        Task<Interaction.ActionItemList> GetActionsAsync(Document document); 
    }
}
