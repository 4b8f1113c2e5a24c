/*
 * Formats localized resource messages by inserting the given volume into each resource string's
 * format placeholder.
 */
namespace Elravan.API.Models
{
    public static class Strings
    {
        public static string FirmDoesNotHaveVolumeMessage(string volume) => string.Format(Resources.FirmDoesNotHaveVolume, volume);

        public static string Agent_GrantAccessToVolumeMessage(string volume) => string.Format(Resources.Agent_GrantAccessToVolume, volume);
    }
}
