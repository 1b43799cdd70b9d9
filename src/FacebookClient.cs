using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using RSG;
using UnityEngine;

/// <summary>
/// Signs the player in and out of Facebook. The signed-in user's profile and friends are kept in
/// the game data and, when the game runs online, linked to the player on the game server.
/// </summary>
public class FacebookClient : MonoBehaviour
{
    private static readonly List<string> Permissions = new List<string> { "public_profile", "email", "user_friends" };

    public void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
    }

    public IPromise Login()
    {
        var promise = new Promise();
        FB.LogInWithReadPermissions(Permissions, result =>
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                promise.Reject(new Exception(result.Cancelled ? "Facebook login cancelled" : result.Error));
                return;
            }
            UpdateFacebookData().Then(() => promise.Resolve()).Catch(promise.Reject);
        });
        return promise;
    }

    /// <summary>
    /// Signs out and clears the Facebook data of the profile, here and on the server.
    /// </summary>
    public IPromise Logout()
    {
        var promise = new Promise();
        FB.LogOut();
        Game.data.facebookData = new FacebookData();
        if (Game.offlineInit)
        {
            promise.Resolve();
        }
        else
        {
            StartCoroutine(Send(promise, () => API.instance.patchClearFacebookByDeviceId(Game.data.deviceId).Execute()));
        }
        return promise;
    }

    /// <summary>
    /// Reads the signed-in user's profile and friends into the game data; online, links them to the
    /// player on the server and posts the friends.
    /// </summary>
    public IPromise UpdateFacebookData()
    {
        var promise = new Promise();
        FB.API("/me?fields=id,first_name,last_name,email", HttpMethod.GET, me =>
        {
            if (!string.IsNullOrEmpty(me.Error))
            {
                promise.Reject(new Exception(me.Error));
                return;
            }
            FacebookData data = JsonConvert.DeserializeObject<FacebookData>(me.RawResult);
            FB.API("/me/friends", HttpMethod.GET, friends =>
            {
                if (!string.IsNullOrEmpty(friends.Error))
                {
                    promise.Reject(new Exception(friends.Error));
                    return;
                }
                data.friends = JsonConvert.DeserializeObject<FacebookFriends>(friends.RawResult);
                Game.data.facebookData = data;
                if (Game.offlineInit)
                {
                    promise.Resolve();
                    return;
                }
                string deviceId = Game.data.deviceId;
                StartCoroutine(Send(promise,
                    () => API.instance.patchFacebookGameData(deviceId, data.id, data.first_name, data.last_name, data.email, data.friends).Execute(),
                    () => API.instance.postPlayerFriends(deviceId).Execute()));
            });
        });
        return promise;
    }

    /// <summary>
    /// Runs the calls one after another; the promise is rejected by the first that fails.
    /// </summary>
    private IEnumerator Send(Promise promise, params Func<RequestCall>[] calls)
    {
        foreach (Func<RequestCall> execute in calls)
        {
            RequestCall call = execute();
            while (!call.IsComplete)
            {
                yield return null;
            }
            if (call.HasError)
            {
                promise.Reject(new Exception("Request failed: " + call.Request.Resource));
                yield break;
            }
        }
        promise.Resolve();
    }
}
