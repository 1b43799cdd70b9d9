/*
 * Lets RestSharp serialize request bodies with Json.NET under the application/json content type.
 * The date, root and namespace settings exist for the interface, and Serialize ignores them.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;

public class JsonNetSerializer : ISerializer {
    public JsonNetSerializer() {
        ContentType = "application/json";
    }

    public string Serialize(object obj) {
        return JsonConvert.SerializeObject(obj);
    }

    public string DateFormat { get; set; }
    public string RootElement { get; set; }
    public string Namespace { get; set; }
    public string ContentType { get; set; }
}
