namespace Elravan.Document
{
	/// <summary>
	/// Colors used by the DocumentRenderer
	/// </summary>
	public enum Colors
	{
		None,
		Black,
		Red,
		Gray,
		LightGray,
		White,
		Selected,
		Important
	}
}
