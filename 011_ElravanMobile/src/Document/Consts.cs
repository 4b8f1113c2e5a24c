/*
 * Shared string constants for document code, kept in one place.
 */
namespace Elravan.Mobile.Document
{
	public static class Consts
	{
		public const string Lines = "lns";
	}
}
