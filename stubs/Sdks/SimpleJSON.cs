// Stand-in for the SimpleJSON parser: JSONNode.Parse hands the text on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JToken _token;

        private JSONNode(JToken token) { _token = token; }

        public static JSONNode Parse(string aJSON) { return new JSONNode(JToken.Parse(aJSON)); }

        public override string ToString() { return _token.ToString(Newtonsoft.Json.Formatting.None); }
    }
}
