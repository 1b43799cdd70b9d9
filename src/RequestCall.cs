/// <summary>
/// A RequestCall carries one Request plus the callbacks and the completion flags that API's send
/// coroutine sets. Builders return it, callers attach success, void or not-found callbacks
/// fluently, and Execute sends it through API.instance. ExecuteAfter chains a call to start from
/// another call's success callback.
/// </summary>
public class RequestCall {
    public bool IsComplete { get; internal set; }
    public bool HasError { get; internal set; }

    public bool IsSuccess {
        // True only when the call has finished and no error was recorded.
        get { return IsComplete && !HasError; }
    }

    public Request Request { get; protected set; }
}

public class RequestCall<TResult> : RequestCall where TResult : class {
    internal RequestDelegate<TResult> Callback;
    internal RequestDelegate NotFoundCallback;
    internal VoidDelegate VoidCallback;

    public RequestCall(Request request) {
        Request = request;
    }

    public RequestCall<TResult> AddCallback(RequestDelegate<TResult> callback) {
        Callback += callback;
        return this;
    }

    public RequestCall<TResult> AddNotFoundCallback(RequestDelegate callback) {
        NotFoundCallback += callback;
        return this;
    }

    public RequestCall<TResult> AddCallback(VoidDelegate callback) {
        if (VoidCallback == null) {
            // The wrapper is registered once, on the first void callback; it then calls every void
            // callback and ignores the result.
            Callback += VoidCallbackWrapper;
        }
        VoidCallback += callback;
        return this;
    }

    public RequestCall<TResult> ExecuteAfter<T>(RequestCall<T> previousCall) where T : class {
        // Fires only when the previous call reaches its success callback, not on errors or handled
        // 404s.
        previousCall.Callback += data => { Execute(); };
        return this;
    }

    public RequestCall<TResult> Execute() {
        return API.instance.SendRequest(this);
    }

    private void VoidCallbackWrapper(TResult result) {
        VoidCallback();
    }
}

public sealed class Empty {
    /// <summary>
    /// Throws on construction, so null is the only value an Empty can hold.
    /// </summary>
    private Empty() {
        throw new System.InvalidOperationException(ToString());
    }

    public override string ToString() {
        return "I AM THE VOID...";
    }
}
