/*
 * A latitude and longitude pair, read from the JSON fields "lat" and "lng".
 */
using Newtonsoft.Json;

namespace DorvaLix.MapQuest
{
    public class MapQuestCoordinate
    {
        [JsonProperty("lat")]
        public double Latitude { get; set; }

        [JsonProperty("lng")]
        public double Longitude { get; set; }
    }
}
