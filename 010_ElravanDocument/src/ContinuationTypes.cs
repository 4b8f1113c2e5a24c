namespace Elravan.Document
{
	/// <summary>
	/// Defines continuation type to place on a DataElement
	/// </summary>
	public enum ContinuationTypes
	{
		/// <summary>
		/// No continuation
		/// </summary>
		None,

		/// <summary>
		/// Continuation in top of next column
		/// </summary>
		ColumnTop,

		/// <summary>
		/// Continuation in bottom of current column
		/// </summary>
		ColumnBottom,

		/// <summary>
		/// Continuation at bottom of page
		/// </summary>
		PageBottom,

		/// <summary>
		/// Filler to be placed in empty page space.
		/// </summary>
		Filler
	}
}
