/*
 * A RestRequest that always installs the Json.NET serializer, so bodies added by the
 * three-argument constructor go out as Json.NET JSON.
 */
using RestSharp;

public class Request : RestRequest {
    public Request() {
        JsonSerializer = new JsonNetSerializer();
    }

    public Request(string resource, Method method) : base(resource, method) {
        JsonSerializer = new JsonNetSerializer();
    }

    public Request(string resource, Method method, object body) : base(resource, method) {
        JsonSerializer = new JsonNetSerializer();

        // The JSON format is set before the body is added.
        RequestFormat = DataFormat.Json;
        AddJsonBody(body);
    }
}
