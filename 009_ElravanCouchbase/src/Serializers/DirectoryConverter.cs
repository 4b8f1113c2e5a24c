/*
 * Turns a JSON object declared as IDirectory into the concrete Directory type, returning null for
 * a null token, and writes values through the serializer as they are.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data;
using Elravan.Couchbase.Data;
using System;

namespace Elravan.Couchbase.Serializers
{
    public class DirectoryConverter : JsonConverter<IDirectory>
    {
        public override void WriteJson(JsonWriter writer, IDirectory value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
        public override IDirectory ReadJson(JsonReader reader, Type objectType, IDirectory existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Checked first because JObject.Load expects an object token.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject jObject = JObject.Load(reader);
            return jObject?.ToObject<Directory>();
        }
    }
}
