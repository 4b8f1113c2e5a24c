namespace Elravan.Couchbase.Data
{
    /// <summary>
    /// Property names and document type names the queries use as keys.
    /// </summary>
    public static class Keys
    {
        public const string RowId = "RowId";
        public const string CardGuid = "CardGuid";
        public const string CardName = "CardName";
        public const string IsUserCard = "IsUserCard";
        public const string UserCardGrouping = "UserCardGrouping";
    }
}
