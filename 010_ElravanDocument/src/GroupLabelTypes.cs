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
	}
}
