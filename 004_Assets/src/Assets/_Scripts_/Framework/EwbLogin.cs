/*
 * Runs the account login inside an embedded browser page and turns the page's reply into a user
 * record. init hooks the browser's load events so that each content load gives the page JavaScript
 * functions for login results, auto-login tokens and remembered passwords. Login shows the
 * component and loads the login URL, adding the stored auto-login token when auto-login is on.
 * Tokens and passwords live in the Account section of the shared system config, encrypted with
 * coder and Base64-encoded. A login reply is split, decrypted, parsed as nested XML and copied by
 * reflection into an EvravelUser before the component hides itself.
 */
using System.Data; 
using System.Text;
using System.Web;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO.Compression;
using System.Media;
using System.Reflection;
using ZFBrowserList;
using ZenFulcrum.EmbeddedBrowser;

using System.Xml;
using System.Xml.Serialization;
using System;
using CalraRio.Security;
using CalraRio.IO.Configuration;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Scripts.Ewb
{
    class EwbLogin : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before init runs, since init subscribes to its events.
        /// </summary>
        internal Browser browser;

        const string section = "Account";
        public BrowserLoadedCallback BrowserLoaded;
        public Action<JSONNode> onLoad;
        /// <summary>
        /// Each property below reads through to the live config object on every access, so no value
        /// is cached in this component.
        /// </summary>
        static ConfigFile cfg
        {
            get
            {
                return VisionHelper.SysConfig;
            }
        }

        bool autologin
        {
            get
            {
                return cfg[section]["AutoLogin"] == ("true");
            }
            set
            {
                // The config is flushed after each set, as in the other setters.
                cfg[section]["AutoLogin"].Set(value); cfg.Flush();
            }
        }

        string f_token
        {
            get
            {
                return cfg[section]["usrtoken"];
            }
            set
            {
                cfg[section]["usrtoken"].Set(value);
                cfg.Flush();
            }
        }
        string f_Pass64
        {
            get
            {
                return cfg[section]["Password"];
            }
            set
            {
                cfg[section]["Password"].Set(value); cfg.Flush();
            }
        }




        /// <summary>
        /// Call once, before Login, so the page callbacks exist when the login page loads.
        /// </summary>
        internal void init()
        {
            browser.onLoad += Browser_onLoad;
            browser.WhenLoaded(browserLoaded);

            BrowserLoaded = new BrowserLoadedCallback(onLoginBrowserLoaded);
            onLoad = new Action<JSONNode>(onContentLoaded);
        }

        /// <summary>
        /// Runs on each onLoad event, so these window functions are registered again for each page
        /// the browser loads.
        /// </summary>
        private void onContentLoaded(JSONNode arg)
        {//提供 方法
            browser.RegisterFunction("window.wczhLogin", zhLoginCallback);

            browser.RegisterFunction("window.setAutologinToken", autoLoginTokenCallback);

            browser.RegisterFunction("window.setRememberPassword", remenberPasswdCallback);
            browser.RegisterFunction("window.getRememberPassword", getremberpasswd);
            browser.RegisterFunction("window.asLoadTimedOut", timeoutException);
            Debug.Log("内容加载");

        }

        private void onLoginBrowserLoaded(Browser a)
        {
            Debug.Log("登录页面已加载");
        }

        void timeoutException(JSONNode args)
        {
        }

        /// <summary>
        /// Forwards to the delegate only when one is set; init sets it to onLoginBrowserLoaded.
        /// </summary>
        void browserLoaded()
        {
            if (BrowserLoaded != null)
            {
                BrowserLoaded(browser);
            }
        }

        private void Browser_onLoad(JSONNode node)
        {
            if (onLoad != null)
            {
                onLoad(node);
            }
        }

        /// <summary>
        /// Activating the game object first makes the browser visible before the URL starts
        /// loading.
        /// </summary>
        internal void Login()
        {
            gameObject.SetActive(true);
            string url = GetLoginUrl();
            browser.LoadURL(url, true);
        }

        void WelcomeLogin(EvravelUser user)
        {
            gameObject.SetActive(false);


        }

        void LogError(object obj)
        {
        }

        void slsLogger(JSONNode args)
        {
        }
        static string host = "www.vendor.example/account";
        static string set_pwd_event = "window.clientSetRememeberPassword";

        /// <summary>
        /// Reverses remenberPasswdCallback: Base64-decodes the stored value, decrypts it with coder
        /// and hands the plain password back to the page through set_pwd_event.
        /// </summary>
        void getremberpasswd(JSONNode args)
        {//contentEvent_getrememberpasswd
         //this event response the javascript:window.clientSetRememeberPassword(pwd:string);
            string base64Code = f_Pass64;
            string pwd = coder.Decrypt(Convert.FromBase64String(base64Code));
            browser.CallFunction(set_pwd_event, new JSONNode(pwd));
        }

        /// <summary>
        /// The page passes a JSON array whose first element is the password string; it is encrypted
        /// and Base64-encoded before being stored.
        /// </summary>
        void remenberPasswdCallback(JSONNode args)
        {
            string code = (string)LitJson.JsonMapper.ToObject(args.AsJSON)[0];
            string base64Code = Convert.ToBase64String(coder.Encrypt(code));
            f_Pass64 = base64Code;
        }
        /// <summary>
        /// One instance serves both password and token storage, so both are read back with the same
        /// key they were written with.
        /// </summary>
        RC4 coder = new RC4("YOUR_RC4_KEY");
        void autoLoginTokenCallback(JSONNode args)
        {
            // Any failure while reading the argument is passed to LogError, and the stored token
            // stays unchanged.
            try
            {
                var data = LitJson.JsonMapper.ToObject(args.AsJSON);
                string content = (string)data[0];
                f_token = Convert.ToBase64String(coder.Encrypt(content));
            }
            catch
            {
                LogError("NotAtoLogin:" + args.AsJSON);
            }
        }

        /// <summary>
        /// The reply is "code|payload". For example, "0|QUJD" sends "0" to HandleLoginResA and
        /// "QUJD" to HandleLoginResB. The reply must contain at least one '|', or content[1] does
        /// not exist.
        /// </summary>
        void zhLoginCallback(JSONNode jnode)
        {
            string[] content = ((string)LitJson.JsonMapper.ToObject(jnode.AsJSON)[0]).Split('|');
            string v = content[0];//resCode |
            HandleLoginResA(v);
            HandleLoginResB(content[1]);
        }

        /// <summary>
        /// The payload decrypts to an XML document whose first node's first child holds a second
        /// XML document as text. In that inner document, ChildNodes[1] carries three children in a
        /// fixed order: request state, response message, user info.
        /// </summary>
        private void HandleLoginResB(string v)
        {
            string key = "YOUR_RESPONSE_KEY";
            string xmlStr = tryDecodeContent1(v, key);
            XmlDocument xdoc = new XmlDocument();
            // A null resolver stops the parser from fetching external resources while loading.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(xmlStr);
            int len = xdoc.ChildNodes.Count;
            string content = xdoc.ChildNodes[0].ChildNodes[0].InnerText;
            XmlDocument xdoc2 = new XmlDocument();
            xdoc2.XmlResolver = null;
            xdoc2.LoadXml(content);
            var loginReqDataNodes = xdoc2.ChildNodes[1];
            HandleUserLoginRequestStateNode(loginReqDataNodes.ChildNodes[0]);
            HandleUserLoginResponseMsgNode(loginReqDataNodes.ChildNodes[1]);
            HandleUserInfoNode(loginReqDataNodes.ChildNodes[2]);
        }

        private void HandleLoginResA(string v)
        {
        }

        private void HandleUserLoginResponseMsgNode(XmlNode xmlNode)
        {
        }

        private void HandleUserLoginRequestStateNode(XmlNode xmlNode)
        {
        }


        /// <summary>
        /// The content is Base64 text of ciphertext, so it is decoded before a new RC4 built from
        /// the given key decrypts it.
        /// </summary>
        static string tryDecodeContent1(string content, string pwd)
        {
            RC4 com = new RC4(pwd);
            byte[] ori = Convert.FromBase64String(content);
            return com.Decrypt(ori);
        }

        /// <summary>
        /// The user is passed to Account.TouchUser before WelcomeLogin hides the login view.
        /// </summary>
        private void HandleUserInfoNode(XmlNode xmlNode)
        {
            var user = XmlToUser(xmlNode);
            Account.TouchUser(user);
            WelcomeLogin(user);
        }

        private string GetLoginUrl()
        {
            string token;
            string url;
            // The token is added only when it is non-empty and not the text "false"; otherwise the
            // plain URL is used. A token "a b" becomes "&autologin=a%20b" after escaping.
            if (TryGetAutologinAuthStr(out token))
            {
                if ((!string.Equals("false", token)) && !string.IsNullOrEmpty(token))
                {
                    // This local host shadows the static field, which is why the field is named
                    // through the class.
                    string host = "https://" + EwbLogin.host;
                    url = host + "/?app=YOUR_APP_ID" + "&autologin=" + Uri.EscapeDataString(token);
                    return url;
                }
            }
            url = "https://" + EwbLogin.host + "/?app=YOUR_APP_ID";
            return url;
        }

        /// <summary>
        /// Returns true with the decrypted token whenever auto-login is on. Any exception, such as
        /// a bad Base64 value, shows a top-most message box and returns false, so GetLoginUrl falls
        /// back to the URL without a token.
        /// </summary>
        private bool TryGetAutologinAuthStr(out string token)
        {
            token = "";
            try
            {
                if (autologin)
                {
                    token = coder.Decrypt(Convert.FromBase64String(f_token));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception err)
            {
                CalraRio.Win32.MessageBox.ShowTopMost(err.Message, "无法自动登录");
                return false;
            }
        }

        /// <summary>
        /// Each child element name must match a public EvravelUser property name exactly, case
        /// included. For example, &lt;UserId&gt;42&lt;/UserId&gt; sets UserId to 42 if it is an
        /// Int32. Unmatched names are logged and skipped.
        /// </summary>
        private static EvravelUser XmlToUser(XmlNode xmlNode)
        {
            var user = new EvravelUser();
            var pInfos = new List<PropertyInfo>(typeof(EvravelUser).GetProperties());
            var cc = xmlNode.ChildNodes.Count;
            for (int i = 0; i < cc; i++)
            {
                var child = xmlNode.ChildNodes[i];
                var propertyName = child.Name;
                var pinfo = pInfos.Find((PropertyInfo p) => string.Equals(propertyName, p.Name));

                if (pinfo != null)
                {
                    fillProperty(user, pinfo, child);
                }
                else
                {
                    Debug.LogError("propertyName NOT FOUND:" + propertyName);
                }
            }
            return user;
        }
        /// <summary>
        /// The property is left at its default when ConvertValue cannot handle its type.
        /// </summary>
        static void fillProperty(EvravelUser user, PropertyInfo pinfo, XmlNode node)
        {
            object val;
            if (ConvertValue(node.InnerText, pinfo.PropertyType, out val))
            {
                pinfo.SetValue(user, val);
            }
        }

        /// <summary>
        /// Chooses a conversion from the type's short name, so only Int32, String, Int64 and
        /// DateTime are filled. int.Parse and long.Parse throw on text that is not a number.
        /// </summary>
        private static bool ConvertValue(string str, Type type, out object val)
        {
            val = null;
            switch (type.Name)
            {
                case "Int32":
                    val = int.Parse(str);
                    return true;
                case "String":
                    val = str;
                    return true;
                case "Int64":
                    val = long.Parse(str);
                    return true;
                case "DateTime":
                    val = StringToDateTime(str);
                    return true;
                default:
                    Debug.LogError(type.Name + ":" + str);
                    return false;
            }
        }

        /// <summary>
        /// Text that DateTime.TryParse rejects yields DateTime.MinValue instead of throwing.
        /// </summary>
        static DateTime StringToDateTime(string str)
        {
            DateTime res;
            if (DateTime.TryParse(str, out res))
            {
                return res;
            }
            else
            {
                return new DateTime();
            }

        }

    }
}
