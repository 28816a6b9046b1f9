// Stands in for ZenFulcrum.EmbeddedBrowser's Browser, INewWindowHandler and JSONNode (ZFBrowser): the browser loads
// the URL it is given over HTTP (UnityWebRequest, so the machine's proxy setting applies) and, once the page is in,
// sets Url, raises onNavStateChange and onLoad and runs the WhenLoaded callbacks, on the main thread. The page's own
// scripts are not run (no script engine): a function the code registers (RegisterFunction) is what the page calls,
// and CallFunction runs the registered function of that name; a call to a function the page alone defines is kept
// in Calls. Nothing is drawn.
using System;
using System.Collections.Generic;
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
