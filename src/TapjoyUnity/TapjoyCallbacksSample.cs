namespace TapjoyUnity
{
    /// <summary>
    /// Sample implementation of the TapjoyRuntimeCallbacks class. This class allows you to define callbacks for the Tapjoy iOS and Android SDK.
    /// </summary>
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// Gets the Fyber user identifier for Adjust SDK in iOS 
        /// </summary>
        /// <returns>The Fyber user identifier.</returns>
        public override string GetFyberUserId()
        {
            // This sample supplies an empty identifier; a real implementation returns the Fyber
            // user id.
            return string.Empty;
        }
    }
}
