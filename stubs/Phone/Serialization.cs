// Replacement for SilverlightSerializer: an object graph to bytes and back, handed on to
// Newtonsoft.Json with type names, so what comes back is of the type that went in.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Serialization
{
    public static class SilverlightSerializer
    {
        private static readonly JsonSerializerSettings mSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        };

        public static byte[] Serialize(object item)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item, mSettings));
        }

        // Bytes that aren't Serialize's output throw.
        public static object Deserialize(byte[] bytes)
        {
            object item = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), mSettings);
            if (item == null || item is JToken)
                throw new JsonSerializationException("The data holds no serialized object.");
            return item;
        }
    }
}
