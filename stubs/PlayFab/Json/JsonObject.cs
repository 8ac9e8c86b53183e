// Stand-in for the PlayFab client SDK: the JSON object a CloudScript FunctionResult arrives as
// (nested objects are JsonObject, arrays List<object>, numbers long or double).
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        /// <summary>The object as JSON text.</summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>Turns parsed JSON into JsonObject / List&lt;object&gt; / plain values.</summary>
        public static object FromToken(JToken _token)
        {
            switch (_token.Type)
            {
                case JTokenType.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JProperty property in ((JObject)_token).Properties())
                    {
                        obj[property.Name] = FromToken(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)_token)
                    {
                        list.Add(FromToken(item));
                    }
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)_token).Value;
            }
        }
    }
}
