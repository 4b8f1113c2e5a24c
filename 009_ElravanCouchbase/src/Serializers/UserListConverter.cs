/*
 * Reads a JSON array declared as a list of IUserBase into concrete User objects, one per element
 * in array order, and serializes lists unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data.User;
using System;
using System.Collections.Generic;

namespace Elravan.Couchbase.Serializers
{
    public class UserListConverter : JsonConverter<List<IUserBase>>
    {
        public override void WriteJson(JsonWriter writer, List<IUserBase> values, JsonSerializer serializer)
        {
            serializer.Serialize(writer, values);
        }
        public override List<IUserBase> ReadJson(JsonReader reader, Type objectType, List<IUserBase> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The list is built before the token check, so a null token returns an empty list and
            // reading never returns null.
            var volumeList = new List<IUserBase>();
            if (reader.TokenType != JsonToken.Null)
            {
                JArray jArray = JArray.Load(reader);
                if (jArray != null)
                {
                    foreach (JToken jt in jArray)
                    {
                        volumeList.Add(jt.ToObject<Elravan.Couchbase.User.User>());
                    }
                }
            }
            return volumeList;
        }
    }
}
