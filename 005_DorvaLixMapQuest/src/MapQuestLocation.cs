using Newtonsoft.Json;

namespace DorvaLix.MapQuest
{
    public class MapQuestLocation
    {
        /// <summary>
        /// Maps the JSON "latLng" object onto this property.
        /// </summary>
        [JsonProperty("latLng")]
        public MapQuestCoordinate Location { get; set; }
    }
}
