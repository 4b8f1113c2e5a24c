namespace Elravan.Document
{
	/// <summary>
	/// Defines where a "stop page here" marker belongs
	/// </summary>
	public enum StopElementTypes
	{
		/// <summary>
		/// No Stop
		/// </summary>
		None,

		/// <summary>
		/// Stop on this element only
		/// </summary>
		ExactElement,

		/// <summary>
		/// Keep City Open
		/// </summary>
		KeepCityOpen
	}
}
