/*
 * Holds fixed English labels for continuation markers, ad cross-references and mail and fax
 * prefixes, read by the document's elements.
 */
namespace Elravan.Document
{
	public static class Consts
	{
		#region .: Fields :.

		public static readonly string International = "International";
		/// <summary>
		/// Continuation wording for column-top, column-bottom and page-bottom markers, plus lower-
		/// and upper-case forms of the plain word.
		/// </summary>
		public static readonly string Continued = "continued";
		public static readonly string ContinuedUpper = "CONTINUED";
		public static readonly string ContinuedColumnTop = "continued:";
		public static readonly string ContinuedColumnBottom = "cont. next column";
		public static readonly string ContinuedPageBottom = "cont. next page";
		/// <summary>
		/// Cross-reference wording for an ad in the next column, on the same page, or on a numbered
		/// page.
		/// </summary>
		public static readonly string SeeOurAdNextColumn = "(See our ad next column)";
		public static readonly string SeeOurAdThisPage = "(See our ad on this page)";
		public static readonly string SeeOurAdOnPage = "(See our ad on page {0})";			// {0} == page number
		public static readonly string MailAddrHeader = "Mail: ";
		public static readonly string FaxPrefix = "FAX: ";
		#endregion
	}
}
