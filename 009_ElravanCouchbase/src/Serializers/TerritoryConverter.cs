/*
 * Lets Json.NET read properties typed as ITerritory by always materializing the Territory class
 * from the User namespace, while writing is left to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data.User;
using System;

namespace Elravan.Couchbase.Serializers
{
    public class TerritoryConverter : JsonConverter<ITerritory>
    {
        public override void WriteJson(JsonWriter writer, ITerritory value, JsonSerializer serializer)
        {
            // The value is written by its runtime type, so any ITerritory implementation is output
            // as it is.
            serializer.Serialize(writer, value);
        }
        /// <summary>
        /// Always builds the concrete Territory type; a null token yields null.
        /// </summary>
        public override ITerritory ReadJson(JsonReader reader, Type objectType, ITerritory existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);
            return jObject?.ToObject<Elravan.Couchbase.User.Territory>();
        }
    }
}
