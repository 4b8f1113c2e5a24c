/*
 * Lets Json.NET read properties typed as IUserBase by building the concrete User class, while
 * writing hands the value to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Data.User;
using System;

namespace Elravan.Couchbase.Serializers
{
    public class UserConverter : JsonConverter<IUserBase>
    {
        public override void WriteJson(JsonWriter writer, IUserBase value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
        /// <summary>
        /// Builds the concrete User type, or returns null for a null token.
        /// </summary>
        public override IUserBase ReadJson(JsonReader reader, Type objectType, IUserBase existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);
            // The declared objectType is ignored, so the result is always a User.
            return jObject?.ToObject<Elravan.Couchbase.User.User>();
        }
    }
}
