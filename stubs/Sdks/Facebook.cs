// Stand-in for the Facebook SDK for Unity. Sign-in is not rebuilt: FB signs in one local
// stand-in user (a test may set cancelLogin to make the dialog cancel), the Graph API answers
// that user's profile and an empty friends list, app events are recorded and logged, and
// Canvas.Pay records the call and answers unpaid.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET = 0,
        POST = 1,
        DELETE = 2
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult, IPayResult
    {
        public Result(string rawResult, string error, bool cancelled, AccessToken accessToken = null)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            AccessToken = accessToken;
            ResultDictionary = rawResult == null ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(rawResult);
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; private set; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    public static class FB
    {
        /// <summary>The one local user that the stand-in signs in.</summary>
        private static readonly Dictionary<string, object> _user = new Dictionary<string, object>
        {
            { "id", "1000001" },
            { "first_name", "Local" },
            { "last_name", "Player" },
            { "email", "local.player@localhost" }
        };

        private static readonly List<string> _appEvents = new List<string>();

        /// <summary>When set (by a test), the login dialog answers cancelled.</summary>
        public static bool cancelLogin { get; set; }

        public static IReadOnlyList<string> appEvents { get { return _appEvents; } }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // Sets the flag and calls back before returning; the SDK initializes with Facebook's
            // servers and calls back later.
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Permissions are ignored and no dialog opens: the callback runs before this call
            // returns, where the SDK shows a login dialog.
            Result result;
            if (cancelLogin)
            {
                result = new Result("{\"cancelled\":true}", null, true);
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), (string)_user["id"]);
                result = new Result(JsonConvert.SerializeObject(new { user_id = _user["id"], access_token = AccessToken.CurrentAccessToken.TokenString }), null, false, AccessToken.CurrentAccessToken);
            }
            Debug.Log("FB.LogInWithReadPermissions: " + (result.Cancelled ? "cancelled" : "signed in " + _user["id"]));
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("FB.LogOut");
        }

        /// <summary>The Graph API of the signed-in stand-in user: "/me..." and "/me/friends...".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Result result;
            // The HttpMethod is ignored and only "me" and "me/friends" answer; the SDK sends any
            // query to the Graph API.
            string path = query.Split('?')[0].TrimEnd('/');
            if (!IsLoggedIn) result = new Result(null, "not logged in", false);
            else if (path == "/me/friends" || path == "me/friends") result = new Result(JsonConvert.SerializeObject(new { data = new object[0], summary = new { total_count = 0 } }), null, false);
            else if (path == "/me" || path == "me") result = new Result(JsonConvert.SerializeObject(_user), null, false);
            else result = new Result(null, "unknown query " + query, false);
            if (callback != null) callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // Only the name is kept, and the parameters are dropped; the SDK sends the whole event
            // to Facebook.
            _appEvents.Add(logEvent);
            Debug.Log("FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty));
        }

        public static class Canvas
        {
            private static readonly List<string> _payments = new List<string>();

            /// <summary>The products asked for, one entry per call.</summary>
            public static IReadOnlyList<string> payments { get { return _payments; } }

            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                _payments.Add(product);
                Debug.Log("FB.Canvas.Pay " + product + " " + action + " x" + quantity + ": unpaid");
                string raw = JsonConvert.SerializeObject(new { product, action, quantity, status = "unpaid" });
                if (callback != null) callback(new Result(raw, "payment was not completed", false));
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    /// <summary>Stand-in for the SDK example scenes' menu base. Its host (the example scene, here
    /// a test) types into labelled fields and presses labelled buttons; OnGUI lays the menu out
    /// once with that input.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        private readonly Dictionary<string, string> _typed = new Dictionary<string, string>();
        private readonly HashSet<string> _pressed = new HashSet<string>();

        public string LastResponse { get; protected set; }

        public void Type(string label, string text) { _typed[label] = text; }

        public void Press(string label) { _pressed.Add(label); }

        protected abstract void GetGui();

        protected void OnGUI() { GetGui(); }

        protected bool Button(string label) { return _pressed.Remove(label); }

        protected void LabelAndTextField(string label, ref string text)
        {
            string typed;
            if (_typed.TryGetValue(label, out typed))
            {
                text = typed;
                _typed.Remove(label);
            }
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) LastResponse = "Null Response";
            else if (!string.IsNullOrEmpty(result.Error)) LastResponse = "Error Response: " + result.Error + " " + result.RawResult;
            else if (result.Cancelled) LastResponse = "Cancelled Response: " + result.RawResult;
            else LastResponse = "Success Response: " + result.RawResult;
        }
    }
}
