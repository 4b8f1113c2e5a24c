/*
 * Geocoding reply: the shared status info plus a list of results.
 */
using System.Collections.Generic;

namespace DorvaLix.MapQuest
{
    public class MapQuestGeoCodeResponse : MapQuestResponse
    {
        public List<MapQuestGeoCodeResult> Results { get; set; }
    }
}
