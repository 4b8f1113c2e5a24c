/*
 * Serializes TerritoryTypes to and from JSON as a one-character string, so a value round-trips
 * through its byte read as a character.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Elravan.API.Data.User;

namespace Elravan.API.Converters
{
    public class TerritoryTypesConverter : JsonConverter<TerritoryTypes>
    {
        public override void WriteJson(JsonWriter writer, TerritoryTypes value, JsonSerializer serializer)
        {
            // The value is narrowed to a byte and written as that single character.
            char num = (char)(byte)value;
            writer.WriteValue(num.ToString());
        }

        public override TerritoryTypes ReadJson(JsonReader reader, Type objectType, TerritoryTypes existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JToken json = JToken.Load(reader);

            if (json != null)
            {
                if (json.Type == JTokenType.String)
                {
                    string value = json.Value<string>();
                    if (value.Length > 0)
                    {
                        // Only the first character is read, so "AB" gives the same value as "A";
                        // numbers, nulls and empty strings fall through to NotSet below.
                        return (TerritoryTypes)value[0];
                    }
                }
            }

            // If we can't convert what is sent, just default it.
            return TerritoryTypes.NotSet;
        }
    }
}
