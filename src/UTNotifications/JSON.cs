/*
 * A thin wrapper that passes a JSON string to SimpleJSON's JSONNode.Parse.
 */
using UnityEngine;
using SimpleJSON;

namespace UTNotifications
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
