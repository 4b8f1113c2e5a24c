namespace Elravan.Document.Database
{
    /// <summary>
    /// Consts used to read/write the database
    /// </summary>
	public static class Consts
	{
		/// <summary>
		/// Key name used when reading or writing this value in the database.
		/// </summary>
		public const string NewspaperStateId = "NewspaperStateId";
	}
}
