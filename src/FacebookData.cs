/*
 * Plain data shapes for Facebook profile, friends and invite payloads, with field names that match
 * the JSON keys directly. FacebookData is the body sent by the Facebook PATCH in API.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class FacebookData {
    public string id;
    public string first_name;
    public string last_name;
    public AgeRange age_range;
    public string email;
    public string gender;
    public string locale;
    public string timezone;
    public FacebookFriends friends;
}

[System.Serializable]
public class AgeRange {
    public int min;
    public int max;
}

public class FacebookFriend {
    public string first_name;
    public string last_name;
    public string id;
}

public class FacebookFriends {
    public List<FacebookFriend> data;
    public FacebookSummary summary;
}

public class FacebookSummary {
    public int total_count;
}

public class FacebookFriendsData {
}

public class FacebookInviteFriendsRequest {
    public List<string> to;
}

public class JsonStringList : MonoBehaviour {
    /// <summary>
    /// The private field still takes part in JSON through its JsonProperty attribute.
    /// </summary>
    [JsonProperty("strings")]
    private List<string> strings;
}
