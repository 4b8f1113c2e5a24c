/*
 * Reads any JSON object declared as IBookVolume into the concrete BookVolume type, and writes
 * values back through the serializer unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data;
using Elravan.Couchbase.Data;
using System;

namespace Elravan.Couchbase.Serializers
{
    public class BookVolumeConverter : JsonConverter<IBookVolume>
    {
        public override void WriteJson(JsonWriter writer, IBookVolume value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
        /// <summary>
        /// Like DirectoryConverter, a null token is checked before loading the object.
        /// </summary>
        public override IBookVolume ReadJson(JsonReader reader, Type objectType, IBookVolume existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);
            // Every non-null object becomes a BookVolume, whatever concrete type was written.
            return jObject?.ToObject<BookVolume>();
        }
    }
}
