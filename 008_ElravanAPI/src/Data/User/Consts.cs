/*
 * Seven uppercase tag strings for user types. Because they are public const fields, their values
 * are copied into each assembly that uses them at compile time, so changing one needs those
 * assemblies rebuilt.
 */
namespace Elravan.API.Data.User
{
    public static class Consts
    {
        public const string UserType_AdminTag = "ADMIN";

        public const string UserType_OfficeTag = "STAFF";

        public const string UserType_AgentTag = "AGENT";

        public const string UserType_AdvertiserTag = "ADVERTISER";

        public const string UserType_FuneralProfessionalTag = "FUNPROF";

        public const string UserType_PublicTag = "PUBLIC";

        public const string UserType_UnregisteredTag = "UNREG";
    }
}
