using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Plain JSON: objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, the rest strings,
/// numbers, booleans and null.
/// </summary>
public static class Json
{
    /// <summary>
    /// The value of the JSON text, or null when it is not valid JSON.
    /// </summary>
    public static object Deserialize(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToPlain(JToken.ReadFrom(reader));
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    private static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            case JTokenType.Array:
                List<object> list = new List<object>();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(ToPlain(item));
                }
                return list;
            default:
                return ((JValue)token).Value;
        }
    }
}
