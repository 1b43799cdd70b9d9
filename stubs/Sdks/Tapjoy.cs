// Stand-in for the Tapjoy SDK's runtime callbacks base class.
namespace TapjoyUnity
{
    public abstract class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId() { return string.Empty; }
    }
}
