// Stand-in for LitJson's JsonData: a parsed JSON value (here a Newtonsoft JToken) read by index and cast.
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonData
    {
        readonly JToken token;

        internal JsonData(JToken token) { this.token = token; }

        public JsonData this[int index] => new JsonData(token[index]);

        public static explicit operator string(JsonData data) => data.token.Type == JTokenType.Null ? null : (string)data.token;

        public override string ToString() => token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
    }
}
