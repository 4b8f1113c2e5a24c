/*
 * One geocoding result: the provided location and its list of matched locations.
 */
using System.Collections.Generic;

namespace DorvaLix.MapQuest
{
    public class MapQuestGeoCodeResult
    {
        public MapQuestProvidedLocation ProvidedLocation { get; set; }

        public List<MapQuestLocation> Locations { get; set; }
    }
}
