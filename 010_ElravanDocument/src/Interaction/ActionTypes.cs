/*
 * Defines the kinds of action along with the permission levels and priorities that classify them.
 * Each ActionTypes member carries a Description format string, and most also carry a CodeName and
 * a Display name. Where a description contains {0}, the caller supplies the text that fills it.
 */
using DorvaLix.Core;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Elravan.Document.Interaction
{
	public enum ActionPermissions
	{
		Public			= 0,
		CompanyAdmin	= 1,
		ElravanAdmin	= 2,
		ElravanStaff	= 3,
	}

	public enum ActionPriorities
	{
		Primary		= 0,
		Secondary	= 1
	}

	/// <summary>
	/// Fax is declared after SupplyEBook, but its value is 4, next to Phone, Email and Website;
	/// declaration order does not change the numeric value.
	/// </summary>
	public enum ActionTypes
	{
		/// <summary>
		/// NotSet, Spending, External and Internal have only a bare {0} description, so formatting
		/// them returns the supplied text unchanged.
		/// </summary>
		[Description("{0}")]
		NotSet			= 0,

		[CodeName("\uf095"), Description("Call {0}"), Display(Name = "Call")]
		Phone			= 1,

		[CodeName("\uf0e0"), Description("Email {0}"), Display(Name = "Email")]
		Email			= 2,

		[CodeName("\uf0c1"), Description("Visit {0}"), Display(Name = "Website")]
		Website			= 3,


		[CodeName("\uf055"), Description("Add Quick Note"), Display(Name = "Note")]
		AddQuickNote	= 10,

		[CodeName("\uf249"), Description("View / Edit Notes & Contacts"), Display(Name = "Notes")]
		Notes			= 11,

		[CodeName("\uf3c5"), Description("Map"), Display(Name = "Map")]
		Map				= 100,

		[CodeName("\uf072"), Description("View Airport{0}"), Display(Name = "Airport")]
		Airports		= 200,

		[CodeName("\uf1ea"), Description("View Newspaper{0}"), Display(Name = "Newspaper")]
		Newspapers		= 201,

		[CodeName("\uf005"), Description("Add to Favorites"), Display(Name = "Favorite")]
		AddFavorite		= 301,

		[CodeName("\uf044"), Description("Card Details"), Display(Name = "Details")]
		CardDetails		= 302,

		[CodeName("\uf658"), Description("Create Invoice"), Display(Name = "Invoice")]
		CreateInvoice	= 303,

		[CodeName("\uf3e5"), Description("Provision Account"), Display(Name = "Provision Account")]
		SupplyEBook		= 500,
		[CodeName("\uf1ac"), Description("Fax {0}"), Display(Name = "Fax")]
		Fax				= 4,
		/// <summary>
		/// Spending on a listing: logged only
		/// </summary>
		[Description("{0}")]
		Spending		= 600,
		/// <summary>
		/// Link out of the book and into it: the page is not redrawn after them
		/// </summary>
		[Description("{0}")]
		External		= 700,
		[Description("{0}")]
		Internal		= 701,
	}
}
