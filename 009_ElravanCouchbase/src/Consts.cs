/*
 * String constants shared across the data layer: one index name and two channel names.
 */
namespace Elravan.Couchbase
{
    public static class Consts
    {
        public const string Index_TypeAndId = "IX_Type_RowId";

        public const string AdChannel = "ads";

        public const string DataChannel = "data";
    }
}
