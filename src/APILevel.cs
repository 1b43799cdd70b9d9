/*
 * Holds the API level number that the server reports under the "APILevel" key.
 */
using Newtonsoft.Json;

public class APILevel : BaseData {
    [JsonProperty("APILevel")]
    private int _apiLevel;

    public APILevel() { }

    [JsonIgnore]
    public int level { get { return _apiLevel; } }
}
