// Stands in for ZenFulcrum.EmbeddedBrowser's Browser, INewWindowHandler and JSONNode (ZFBrowser): the browser loads
// the URL it is given over HTTP (UnityWebRequest, so the machine's proxy setting applies) and, once the page is in,
// sets Url, raises onNavStateChange and onLoad and runs the WhenLoaded callbacks, on the main thread. The page's own
// scripts are not run (no script engine): a function the code registers (RegisterFunction) is what the page calls,
// and CallFunction runs the registered function of that name; a call to a function the page alone defines is kept
// in Calls. What the user does on a page with a form (SubmitForm) is done as the page's script does it (see there).
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        public enum NewWindowAction { Ignore = 1, Redirect, NewBrowser, NewWindow }

        readonly Dictionary<string, Action<JSONNode>> functions = new Dictionary<string, Action<JSONNode>>();
        readonly List<Action> onLoaded = new List<Action>();
        NewWindowAction newWindowAction = NewWindowAction.Redirect;
        INewWindowHandler newWindowHandler;
        UnityWebRequest pending;

        public event Action<JSONNode> onLoad = _ => { };
        public event Action onNavStateChange = () => { };

        /// <summary>The URL of the page shown (set when it has loaded).</summary>
        public string Url { get; private set; } = "";
        public bool IsLoaded { get; private set; }
        /// <summary>The page's text as loaded.</summary>
        public string Source { get; private set; } = "";
        /// <summary>Calls to functions that only the page defines: (name, arguments as JSON).</summary>
        public List<KeyValuePair<string, string>> Calls { get; } = new List<KeyValuePair<string, string>>();
        public Vector2Int Size { get; private set; } = new Vector2Int(512, 512);

        public void LoadURL(string url, bool force)
        {
            if (!force && url == Url && IsLoaded) return;
            pending?.Abort();
            IsLoaded = false;
            var request = pending = UnityWebRequest.Get(url);
            request.SendWebRequest().completed += _ => PageLoaded(request, url);
        }

        void PageLoaded(UnityWebRequest request, string url)
        {
            if (request != pending) return;
            pending = null;
            if (request.isNetworkError)
            {
                Debug.LogWarning("Browser: unable to load " + url + ": " + request.error);
                return;
            }
            Source = request.downloadHandler.text ?? "";
            Url = url;
            IsLoaded = true;
            onNavStateChange();
            var info = new JObject { ["status"] = request.responseCode, ["url"] = url };
            onLoad(new JSONNode(info));
            var callbacks = onLoaded.ToArray();
            onLoaded.Clear();
            foreach (var cb in callbacks) cb();
        }

        /// <summary>Runs callback once the page has loaded (now, if it has).</summary>
        public void WhenLoaded(Action callback)
        {
            if (IsLoaded) callback();
            else onLoaded.Add(callback);
        }

        public void RegisterFunction(string name, Action<JSONNode> callback) => functions[name] = callback;

        public void CallFunction(string name, params JSONNode[] arguments)
        {
            var args = new JArray();
            foreach (var a in arguments) args.Add(a.Token);
            if (functions.TryGetValue(name, out var fn))
                fn(new JSONNode(args));
            else
                Calls.Add(new KeyValuePair<string, string>(name, args.ToString(Newtonsoft.Json.Formatting.None)));
        }

        /// <summary>
        /// The user fills the page's form (its text fields in order, e.g. email and password) with these values and sends it:
        /// as the page's script does, the form is posted to its action, and the service's answer (a web-service string
        /// holding the result document) is handed to the registered function named by the form's data-answer, as
        /// "STATUS|" + base64(RC4(data-key, answer)), when its Status is 1; else the page shows the answer's Message (logged).
        /// </summary>
        public void SubmitForm(params string[] values)
        {
            var form = Regex.Match(Source, @"<form\b([^>]*)>(.*?)</form>", RegexOptions.Singleline);
            if (!form.Success)
            {
                Debug.LogWarning("Browser: no form on " + Url);
                return;
            }
            Func<string, string, string> attribute = (tag, name) => Regex.Match(tag, @"\b" + name + "=\"([^\"]*)\"").Groups[1].Value;
            var inputs = Regex.Matches(form.Groups[2].Value, @"<input\b[^>]*>").Cast<Match>().Select(m => m.Value).Where(i => attribute(i, "type") != "checkbox").ToList();
            var fields = new Dictionary<string, string>();
            for (int i = 0; i < inputs.Count && i < values.Length; i++)
                fields[attribute(inputs[i], "name")] = values[i];
            string head = form.Groups[1].Value, function = attribute(head, "data-answer"), key = attribute(head, "data-key");
            var request = UnityWebRequest.Post(new Uri(new Uri(Url), attribute(head, "action")).AbsoluteUri, fields);
            request.SendWebRequest().completed += _ =>
            {
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogWarning("Browser: the form of " + Url + " was not sent: " + request.error);
                    return;
                }
                string answer = request.downloadHandler.text;
                var outer = new XmlDocument();
                outer.LoadXml(answer);
                var result = new XmlDocument();
                result.LoadXml(outer.DocumentElement.InnerText);
                string status = result.DocumentElement["Status"]?.InnerText;
                if (status == "1")
                    CallFunction(function, new JSONNode(status + "|" + Convert.ToBase64String(RC4(key, Encoding.UTF8.GetBytes(answer)))));
                else
                    Debug.Log("Browser: the page shows " + result.DocumentElement["Message"]?.InnerText);
            };
        }

        // the page script's RC4 (UTF-8 key)
        static byte[] RC4(string key, byte[] data)
        {
            byte[] k = Encoding.UTF8.GetBytes(key), s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray(), result = new byte[data.Length];
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + k[i % k.Length]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }

        public void SetNewWindowHandler(NewWindowAction action, INewWindowHandler handler)
        {
            newWindowAction = action;
            newWindowHandler = handler;
        }

        public void Resize(int width, int height) => Size = new Vector2Int(width, height);

        void OnDestroy() => pending?.Abort();
    }

    public interface INewWindowHandler
    {
        Browser CreateBrowser(Browser parent);
    }

    /// <summary>A JSON value passed between the page and the code.</summary>
    public class JSONNode
    {
        internal readonly JToken Token;
        public JSONNode(string value) { Token = new JValue(value); }
        internal JSONNode(JToken token) { Token = token; }
        public string AsJSON => Token.ToString(Newtonsoft.Json.Formatting.None);
    }
}

namespace ZFBrowserList
{
    /// <summary>Called with the browser whose page has loaded.</summary>
    public delegate void BrowserLoadedCallback(ZenFulcrum.EmbeddedBrowser.Browser browser);
}
