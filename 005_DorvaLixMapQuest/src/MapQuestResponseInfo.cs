/*
 * Status block of a reply: a status code plus a list of message strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace DorvaLix.MapQuest
{
    public class MapQuestResponseInfo
    {
        /// <summary>
        /// Serialized as the member name, such as "KeyError", rather than as its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MapQuestStatusCodes StatusCode { get; set; }

        public List<string> Messages { get; set; }
    }

    public enum MapQuestStatusCodes
    {
        Success = 0,
        InputError = 400,
        KeyError = 403,
        UnknownError = 500
    }
}
