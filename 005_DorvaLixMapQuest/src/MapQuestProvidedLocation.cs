/*
 * Holds the location text of a geocoding result as one string.
 */
namespace DorvaLix.MapQuest
{
    public class MapQuestProvidedLocation
    {
        public string Location { get; set; }
    }
}
