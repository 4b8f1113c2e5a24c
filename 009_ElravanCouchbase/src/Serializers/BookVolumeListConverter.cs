/*
 * Reads a JSON array declared as a list of IBookVolume by building each element as a concrete
 * BookVolume, in array order; writing passes the list straight to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data;
using Elravan.Couchbase.Data;
using System;
using System.Collections.Generic;

namespace Elravan.Couchbase.Serializers
{
    public class BookVolumeListConverter : JsonConverter<List<IBookVolume>>
    {
        public override void WriteJson(JsonWriter writer, List<IBookVolume> values, JsonSerializer serializer)
        {
            serializer.Serialize(writer, values);
        }
        public override List<IBookVolume> ReadJson(JsonReader reader, Type objectType, List<IBookVolume> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The list is created before the token check, so a null token yields an empty list
            // rather than null, unlike the single-object converters.
            var volumeList = new List<IBookVolume>();
            if (reader.TokenType != JsonToken.Null)
            {
                JArray jArray = JArray.Load(reader);
                if (jArray != null)
                {
                    foreach (JToken jt in jArray)
                    {
                        volumeList.Add(jt.ToObject<BookVolume>());
                    }
                }
            }
            return volumeList;
        }
    }
}
