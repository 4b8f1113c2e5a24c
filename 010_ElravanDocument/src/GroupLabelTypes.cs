namespace Elravan.Document
{
	/// <summary>
	/// Enum controlling display of labels for a particular group
	/// </summary>
	public enum GroupLabelTypes
	{
        /// <summary>
        /// Not Set
        /// </summary>
		NotSet = 0,
		/// <summary>
		/// State Or Country
		/// </summary>
		CountryOrState = 1,
		/// <summary>
		/// Group name as a header
		/// </summary>
		Header = 2,
		/// <summary>
		/// Label on the group's first item only
		/// </summary>
		FirstItemOnly = 3,
	}
}
