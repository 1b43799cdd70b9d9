/*
 * Wraps one RestSharp client for the game's REST backend. Each public builder method creates a
 * Request for one endpoint and wraps it in a RequestCall; nothing is sent until Execute hands that
 * call to SendRequest. SendRequest starts a coroutine that waits until no other request is in
 * flight and runs the HTTP call on a thread-pool worker. It then polls each frame for the
 * response, logs both sides, and completes the call through its not-found, error or success path.
 * InitRestSharp must run before any request, and Awake publishes the component as the static
 * instance that RequestCall.Execute and RestSharpInited read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RestSharp;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class API : MonoBehaviour {
    /// <summary>
    /// The base address comes from the GAME_API_URL environment variable when it is set.
    /// CreateAuthHeader strips this exact prefix from the built URI, so the signed path starts at
    /// RESOURCE.
    /// </summary>
    public static readonly string API_URL = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "http://game-api.example:4354";
    /// <summary>
    /// Compared with the level the server reports in GETAPILevel; any mismatch marks the API
    /// invalid and drops the client.
    /// </summary>
    public const int API_LEVEL = 20;
    public const string RESOURCE = "/ara/";
    /// <summary>
    /// Stays false until GETAPILevel gets a response whose level equals API_LEVEL.
    /// </summary>
    public bool API_IS_VALID { get; private set; }

    public APILogLevel logLevel;
    private const int CONNECTION_TIMEOUT = 2000;
    private const int READ_TIMEOUT = 1000;
    /// <summary>
    /// Static, so the logged total sums every request timed since the process started, across
    /// instances.
    /// </summary>
    private static double _totalRequestTime = 0;
    public bool _restSharpInited = false;

    public RestClient client { get; private set; }
    public static API instance { get; private set; }

    public GameData gameData;

    public API() {
    }

    private void Awake() {
        // The last Awake wins. RequestCall.Execute and RestSharpInited read this, so both hit a
        // null reference if no instance has woken yet.
        instance = this;
    }

    public void InitRestSharp() {
        // Both timeouts are in milliseconds. The base URL ends with RESOURCE, so a resource such
        // as "api" resolves to API_URL + "/ara/api".
        client = new RestClient(API_URL + RESOURCE) {Timeout = CONNECTION_TIMEOUT, ReadWriteTimeout = READ_TIMEOUT};
        _restSharpInited = true;
    }

    private Request AddAuthToRequest(Request request) {
        // Uses the device id as both the key and the secret.
        return AddAuthToRequestInner(request, Game.data.deviceId, Game.data.deviceId);
    }

    private Request AddPublicAuthToRequest(Request request) {
        return AddAuthToRequestInner(request, "public", "PUBLIC_API_SECRET");
    }

    private Request AddAuthToRequestInner(Request request, string key, string secret) {
        request.AddHeader("Accept", "application/json");
        request.AddHeader("Content-Type", "application/json");

        // RFC 1123 time in UTC. It is stored as a header before signing because CreateAuthHeader
        // reads it back from the request parameters.
        var authDate = DateTime.UtcNow.ToString("r");
        request.AddHeader("AuthDate", authDate);

        // Must come after the AuthDate and Content-Type headers, because CreateAuthHeader looks
        // both up with First, which throws if either is missing.
        var authHeader = CreateAuthHeader(key, secret, request);
        request.AddHeader("Authorization", authHeader);

        return request;
    }

    private string CreateAuthHeader(string key, string secret, Request request) {
        // With no secret, the Authorization header is added with an empty value instead of a
        // signature.
        if (String.IsNullOrEmpty(secret)) {
            return string.Empty;
        }

        var method = request.Method.ToString();
        // For example, a GET on resource "api" builds API_URL + "/ara/api", which leaves
        // "/ara/api" as the path to sign.
        var url = client.BuildUri(request).ToString().Replace(API_URL, String.Empty);
        var key_bytes = Encoding.UTF8.GetBytes(secret);
        // The string to sign is the method, path, date and content type, each followed by a
        // newline, e.g. "GET\n/ara/api\n<AuthDate>\napplication/json\n".
        var stringToSign = method + '\n' + url + "\n"
                           + request.Parameters.First(x => x.Name == "AuthDate").Value + '\n'
                           + request.Parameters.First(x => x.Name == "Content-Type").Value + '\n';

        using (var hmac = new System.Security.Cryptography.HMACSHA1(key_bytes)) {
            var stringBytes = Encoding.UTF8.GetBytes(stringToSign);
            var signature = hmac.ComputeHash(stringBytes);
            var signatureEncoded = Convert.ToBase64String(signature);
            // The header value is the word UNITY, the key, a colon and the Base64 HMAC-SHA1
            // signature.
            return "UNITY " + key + ":" + signatureEncoded;
        }
    }

    public RequestCall<APILevel> GETAPILevel() {
        var request = new Request("api", Method.GET);
        AddPublicAuthToRequest(request);

        // Becomes the call's first success callback, so it runs before any callbacks the caller
        // adds later.
        return CreateRequestCall<APILevel>(request, apiLevel => {
            API_IS_VALID = API_LEVEL == apiLevel.level;

            if (apiLevel.level != API_LEVEL) {
                Debug.LogError("API Level does not allowed, exit!");
                // With the client null, later requests throw on the worker thread. The worker
                // turns that exception into an error response, so those requests end in the
                // offline path.
                client = null;
            }
        });
    }

    public RequestCall<GameData> getGameDataByDeviceId(string deviceId) {
        // The {deviceId} placeholder is filled by AddUrlSegment; the builders only prepare the
        // call and send nothing until Execute.
        var request = new Request("players/{deviceId}", Method.GET);
        request.AddUrlSegment("deviceId", deviceId);

        return CreateRequestCall<GameData>(request);
    }

    public RequestCall<GameData> getGameDataByFacebookId(string facebookId) {
        var request = new Request("players/fb/{facebookId}", Method.GET);
        request.AddUrlSegment("facebookId", facebookId);

        return CreateRequestCall<GameData>(request);
    }

    public RequestCall<FacebookFriendsData> postPlayerFriends(string deviceId) {
        var request = new Request("players/friends/{deviceId}", Method.POST);
        request.AddUrlSegment("deviceId", deviceId);

        return CreateRequestCall<FacebookFriendsData>(request, friendsData => {
        });
    }

    public RequestCall<GameData> putGameData(GameData gd) {
        // The GameData is wrapped in GameDataJson to form the JSON body.
        var request = new Request("players", Method.PUT, new GameDataJson(gd));
        return CreateRequestCall<GameData>(request);
    }

    public RequestCall<GameRecord> putGameRecord(GameRecord gr) {
        var request = new Request("gameRecord", Method.PUT, gr);
        return CreateRequestCall<GameRecord>(request);
    }

    public RequestCall<GameData> patchReplaceDeviceId(string deviceId, string facebookId) {
        var request = new Request("players/{deviceId}/replace/{facebookId}", Method.PATCH);
        request.AddUrlSegment("deviceId", deviceId);
        request.AddUrlSegment("facebookId", facebookId);

        return CreateRequestCall<GameData>(request);
    }


    public RequestCall<Empty> patchClearDeviceId(string deviceId) {
        var request = new Request("players/{deviceId}/clear", Method.PATCH);
        request.AddUrlSegment("deviceId", deviceId);

        return CreateRequestCall<Empty>(request);
    }


    public RequestCall<Empty> patchClearFacebookByDeviceId(string deviceId) {
        var request = new Request("players/{deviceId}/fb/clear", Method.PATCH);
        request.AddUrlSegment("deviceId", deviceId);

        return CreateRequestCall<Empty>(request);
    }


    /// <summary>
    /// After a successful response, the returned GameData is passed to Game.UpdateGameData before
    /// any callbacks the caller attached.
    /// </summary>
    public RequestCall<GameData> patchFacebookGameData(string deviceId, string fbId, string fbFirstName, string fbLastName, string fbEmail, FacebookFriends fbFriends) {
        var request = new Request("players/fb/{deviceId}", Method.PATCH, new FacebookData() {
            first_name = fbFirstName,
            last_name = fbLastName,
            email = fbEmail,
            friends = fbFriends,
            id = fbId
        });

                                                                                                           request.AddUrlSegment("deviceId", deviceId);

                                                                                                           return CreateRequestCall<GameData>(request, gd => { Game.UpdateGameData(gd); });
    }

    public static bool RestSharpInited {
        // Reads through the static instance, so it throws before Awake has run.
        get { return instance._restSharpInited; }
    }

    private RequestCall<TResult> CreateRequestCall<TResult>(Request request, RequestDelegate<TResult> innerCallback = null) where TResult : class {
        // A null innerCallback adds nothing. Callback then stays null, and such a call completes
        // without its body being parsed.
        return new RequestCall<TResult>(request).AddCallback(innerCallback);
    }

    /// <summary>
    /// Returns the same call at once; progress shows through IsComplete, HasError and the
    /// callbacks.
    /// </summary>
    public RequestCall<TResult> SendRequest<TResult>(RequestCall<TResult> call) where TResult : class {
        StartCoroutine(SendRequestCoroutine(call));
        return call;
    }

    private IEnumerator SendRequestCoroutine<TResult>(RequestCall<TResult> call, RequestDelegate<TResult> innerCallback = null) where TResult : class {
        // Checked once per frame. This flag makes overlapping calls wait, so requests go out one
        // at a time.
        while (_isRequestRunning) {
            yield return null;
        }

        var stopwatch = new Stopwatch();
        stopwatch.Start();

        _isRequestRunning = true;
        IRestResponse response = null;
        // Execute blocks, so it runs on a pool thread. Any exception becomes an Error response,
        // which guarantees the response turns non-null and the polling loop below ends.
        ThreadPool.QueueUserWorkItem(r => {
            try {
                response = client.Execute((Request) r);
            } catch (Exception e) {
                response = new RestResponse {ErrorException = e, ResponseStatus = ResponseStatus.Error};
            }
        }, call.Request);
        while (response == null) {
            yield return null;
        }

        _isRequestRunning = false;

        stopwatch.Stop();
        LogRawRequest(call.Request, stopwatch);
        LogRawResponse(response);

        // A 404 is treated as handled only when a not-found callback is registered; otherwise it
        // falls through to the error path below.
        if (response.StatusCode == HttpStatusCode.NotFound && call.NotFoundCallback != null) {
            call.NotFoundCallback.Invoke();
            call.IsComplete = true;
            call.HasError = false;
            yield break;
        }


        // Transport failures and non-2xx statuses mark the call failed and switch the game to
        // offline mode; no callback runs.
        if (!IsResponseSuccess(response)) {
            HandleCommonRequestError();

            call.HasError = true;
            call.IsComplete = true;
            yield break;
        }

        // Without callbacks the body is never parsed, so even malformed content completes as a
        // success.
        if (call.Callback == null) {
            call.IsComplete = true;
            yield break;
        }

        // Empty cannot be constructed, so the body is ignored and callbacks receive null.
        if (typeof(TResult) == typeof(Empty)) {
            if (innerCallback != null) {
                innerCallback(null);
            }

            call.Callback(null);
            call.IsComplete = true;
            yield break;
        }

        var result = ParseResponse<TResult>(response.Content);

        // An unparsable body is handled like a failed request: it is logged with its content and
        // the game goes offline.
        if (result == null) {
            LogError(GameErrorCode.JsonFail, "Couldn't parse result with type " + typeof(TResult), response.Content);
            HandleCommonRequestError();

            call.HasError = true;
            call.IsComplete = true;
            yield break;
        }

        if (innerCallback != null) {
            innerCallback(result);
        }

        call.Callback(result);
        call.IsComplete = true;
    }


    private static void HandleCommonRequestError() {
        // Only sets offline mode; the failed call is not retried here.
        Game.offlineInit = true;
    }

    private bool _isRequestRunning;

    private void LogRawRequest(IRestRequest request, Stopwatch stopwatch) {
        // The time is added before the level check, so the total includes this request even when
        // verbose logging is off.
        _totalRequestTime += stopwatch.Elapsed.TotalSeconds;

        var strBuilder = new StringBuilder();
        strBuilder.Append(">> ");
        strBuilder.Append(request.Method);
        strBuilder.Append(" ");
        // Null-conditional because GETAPILevel may have set client to null.
        strBuilder.Append(client?.BuildUri(request));
        strBuilder.Append(" | ");
        strBuilder.Append(stopwatch.Elapsed.TotalSeconds);
        strBuilder.Append(" sec");
        strBuilder.Append(" | total time: ");
        strBuilder.Append(_totalRequestTime);
        strBuilder.Append(" sec");
        strBuilder.Append("\n\n");

        // Only body and header parameters are listed; URL segments already appear in the built URI
        // above.
        for (var i = 0; i < request.Parameters.Count; i++) {
            if (request.Parameters[i].Type == ParameterType.RequestBody) {
                var body = request.Parameters[i].Value;
                var bodyJson = JsonConvert.SerializeObject(body, Formatting.Indented);

                strBuilder.Append(bodyJson);
                strBuilder.Append("\n");
            } else if (request.Parameters[i].Type == ParameterType.HttpHeader) {
                strBuilder.Append(request.Parameters[i].Name);
                strBuilder.Append(": ");
                strBuilder.Append(request.Parameters[i].Value);
                strBuilder.Append("\n");
            }
        }

        // The text is built for every request but written out only at Verbose level.
        if (logLevel == APILogLevel.Verbose) {
            WriteToLog(strBuilder.ToString());
            Debug.Log(strBuilder.ToString());
        }
    }

    private void LogRawResponse(IRestResponse response) {
        var strBuilder = new StringBuilder();
        strBuilder.Append("<< ");

        if (response.Request != null) {
            strBuilder.Append(response.Request.Method);
        }

        strBuilder.Append(" | ");
        strBuilder.Append((int) response.StatusCode);
        strBuilder.Append(" ");
        strBuilder.Append(response.StatusDescription);
        strBuilder.Append("\n\n");

        for (var i = 0; i < response.Headers.Count; i++) {
            strBuilder.Append(response.Headers[i]);
            strBuilder.Append("\n");
        }

        object parsed = null;

        // The content is round-tripped through Json.NET to pretty-print it. When it does not
        // parse, the finally block appends the raw text instead, so one of the two is always
        // written.
        try {
            parsed = JsonConvert.DeserializeObject(response.Content);
        } catch (Exception e) {
            Debug.LogError(e);
            parsed = null;
        } finally {
            strBuilder.Append(parsed == null ? response.Content : JsonConvert.SerializeObject(parsed, Formatting.Indented));
        }

        strBuilder.Append("\n");

        if (logLevel == APILogLevel.Verbose) {
            WriteToLog(strBuilder.ToString());
            Debug.Log(strBuilder.ToString());
        }
    }

    private static void LogError(GameErrorCode error, string message, string json) {
        Debug.LogError(error + ". " + message + ". " + json);
    }

    public void WriteToLog(string str) {
    }

    public static bool IsResponseSuccess(IRestResponse response) {
        // A response that never completed, such as a timeout or a caught exception, fails before
        // its status code is checked.
        if (response.ResponseStatus != ResponseStatus.Completed) {
            return false;
        }

        var statusCode = (int) response.StatusCode;
        // Any 2xx counts as success: 204 passes and 304 fails.
        return statusCode >= 200 && statusCode < 300;
    }

    private static T ParseResponse<T>(string json) {
        // GameData bodies are unpacked by GameDataJson.Unwrap instead of plain deserialization.
        if (typeof(T) == typeof(GameData)) return (T)(object)GameDataJson.Unwrap(json);
        // Unknown JSON members are ignored instead of failing the parse.
        return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings {MissingMemberHandling = MissingMemberHandling.Ignore});
    }

    private void Update() {
        // GetKeyDown is true only on the frame Space goes down, so each press saves progress once.
        if (Input.GetKeyDown(KeyCode.Space)) {
            Debug.Log("save");
            Game.SaveProgress();
        }
    }
}
