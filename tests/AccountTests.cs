using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using CalraRio.Security;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Vision.Tests
{
    /// <summary>The account: log in, register, log out and access rights, against the sign-in service's stand-in.</summary>
    public class AccountTests
    {
        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        // frames until the condition holds, for up to 30 seconds (the sign-in service answers on its own time)
        internal static bool Until(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!EngineHost.RunUntil(condition, 10))
                if (clock.Elapsed.TotalSeconds > 30) return false;
                else System.Threading.Thread.Sleep(10);
            return true;
        }

        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        static void SetField(object target, string name, object value) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        // the persistent canvas's panels (GlobalCanvas instantiates them at the start)
        static AccountLoginPanel LoginPanel()
        {
            var p = new GameObject("LoginPanel", typeof(RectTransform)).AddComponent<AccountLoginPanel>();
            p.EMailInput = Child<TMP_InputField>(p, "email");
            p.PasswdInput = Child<TMP_InputField>(p, "passwd");
            p.Logtext = Child<Text>(p, "log");
            p.LoginBtn = Child<Button>(p, "login");
            p.RemenberPasswd = Child<Toggle>(p, "remember");
            p.ForgetPasswd = Child<Button>(p, "forget");
            p.ActiveAccount = Child<Button>(p, "activate");
            p.RegisterNewAccount = Child<Button>(p, "register");
            p.close = Child<Button>(p, "close");
            return p;
        }

        static AccountStatePanel StatePanel()
        {
            var p = new GameObject("AccountStatus", typeof(RectTransform)).AddComponent<AccountStatePanel>();
            p.Name = Child<Text>(p, "name");
            p.Plan = Child<Text>(p, "plan");
            p.Upgrade = Child<Button>(p, "upgrade");
            p.changeMail = Child<Button>(p, "changeMail");
            p.logOut = Child<Button>(p, "logOut");
            p.close = Child<Button>(p, "close");
            SetField(p, "HeadRawImg", Child<RawImage>(Child<RectTransform>(p, "head"), "image"));
            SetField(p, "header", Child<Image>(p, "header"));
            return p;
        }

        // The login form: a wrong password shows the service's message; the right one logs in, closes the form and shows
        // the name and plan in the account panel, and with "remember me" keeps the password RC4-encrypted in the
        // configuration, which the next start's form fills in and the start's login uses.
        [Fact]
        public void LoginShowsTheAccountAndTheRememberedPasswordServesTheNextStart()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                Account.account.Logout();
                var cfg = VisionHelper.SysConfig;
                cfg["Account"]["Email"].Set("");
                cfg["Account"]["Password"].Set("");
                cfg.Flush();
                var state = StatePanel();
                var login = LoginPanel();
                EngineHost.Step();
                login.gameObject.SetActive(true); // the form, open

                login.EMailInput.text = "demo@vision.example";
                login.PasswdInput.text = "wrong";
                login.LoginBtn.onClick.Invoke();
                Assert.True(Until(() => login.Logtext.text == "邮箱或密码错误"), login.Logtext.text);
                Assert.Equal(AccountState.未登录, Account.account.AccountState);

                // the right one without "remember me": signed in, the account panel shown and the form closed, nothing kept
                login.PasswdInput.text = "demo123";
                login.RemenberPasswd.isOn = false;
                login.LoginBtn.onClick.Invoke();
                Assert.True(Until(() => state.gameObject.activeSelf));
                Assert.False(login.gameObject.activeSelf);
                Assert.Equal("", (string)cfg["Account"]["Email"]);
                Account.account.Logout();
                state.gameObject.SetActive(false);
                login.gameObject.SetActive(true);

                login.RemenberPasswd.isOn = true;
                login.LoginBtn.onClick.Invoke();
                Assert.True(Until(() => state.gameObject.activeSelf));
                Assert.False(login.gameObject.activeSelf);
                Assert.Equal("演示用户", state.Name.text);
                Assert.Equal("当前版本:免费版", state.Plan.text);
                string pass64 = cfg["Account"]["Password"];
                Assert.Equal("demo123", new RC4("YOUR_RC4_KEY").Decrypt(Convert.FromBase64String(pass64)));
                string stored = File.ReadAllText("Config/SYSTEM.ini");
                Assert.Contains(pass64, stored);
                Assert.DoesNotContain("demo123", stored);

                // the next start: nothing typed, the form fills in the remembered account and the start logs in with it
                Account.account.Logout();
                Account.SetEmail(null);
                Account.SetPasswd(null);
                UnityEngine.Object.DestroyImmediate(login.gameObject);
                var next = LoginPanel();
                EngineHost.Step();
                Assert.Equal("demo@vision.example", next.EMailInput.text);
                Account.Login((status, message) => { });
                Assert.True(Until(() => Account.account.AccountState == AccountState.已登录));
                cfg["Account"]["Email"].Set("");
                cfg["Account"]["Password"].Set("");
                cfg.Flush(); // later starts remember no one
            }
        }

        // Register: only with the terms ticked and both passwords alike; the new account logs in, and "log out" in the
        // account panel clears the user.
        [Fact]
        public void RegisterNeedsTheTermsAndMatchingPasswordsAndLogoutClearsTheUser()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                Account.account.Logout();
                var reg = new GameObject("RegisterPanel", typeof(RectTransform)).AddComponent<AccountRegisterPanel>();
                reg.Email = Child<TMP_InputField>(reg, "email");
                reg.Passwd = Child<TMP_InputField>(reg, "passwd");
                reg.ComfirmPasswd = Child<TMP_InputField>(reg, "confirm");
                reg.Log = Child<Text>(reg, "log");
                reg.Register = Child<Button>(reg, "register");
                reg.hasReadItems = Child<Toggle>(reg, "terms");
                reg.goLogin = Child<Button>(reg, "goLogin");
                reg.Close = Child<Button>(reg, "close");
                var state = StatePanel();
                EngineHost.Step();
                AccountRegisterPanel.SetOn();

                reg.Email.text = "new@vision.example";
                reg.Passwd.text = "secret1";
                reg.ComfirmPasswd.text = "secret2";
                reg.hasReadItems.isOn = true;
                EngineHost.Step();
                Assert.False(reg.Register.interactable);
                Assert.Equal("前后输入的密码不匹配", reg.Log.text);
                reg.ComfirmPasswd.text = "secret1";
                reg.hasReadItems.isOn = false;
                EngineHost.Step();
                Assert.False(reg.Register.interactable);
                reg.hasReadItems.isOn = true;
                EngineHost.Step();
                Assert.True(reg.Register.interactable);
                reg.Register.onClick.Invoke();
                Assert.True(Until(() => reg.Log.text == "恭喜注册成功,快点去登录吧"), reg.Log.text);

                Account.SetEmail("new@vision.example");
                Account.SetPasswd("secret1");
                Account.Login((status, message) => { });
                Assert.True(Until(() => Account.account.AccountState == AccountState.已登录));
                AccountStatePanel.SetOn();
                Assert.Equal("new", state.Name.text);
                state.logOut.onClick.Invoke();
                Assert.Null(Account.account.User);
                Assert.Equal("未登录", state.Name.text);
                Assert.Equal("请先登录", state.Plan.text);
            }
        }

        // 1 (web), from the start: on the web login page that the top bar's login button opens, the user sends email and
        // password (the page posts them to the sign-in service and hands its answer to the program); a wrong password
        // shows the service's message and signs in nobody, the right one signs in, unpaid (the account panel).
        [Fact]
        public void WebLoginFromTheStart()
        {
            int posts = 0;
            var (code, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? HomePageTests.Later("click Login") :
                line == "登录页面已加载" ? "login demo@vision.example wrong" :
                line.Contains("the page shows") ? "text LoginLabel\nlogin demo@vision.example demo123" :
                line.Contains("POST https://www.vendor.example/meiyan/clientapi/login/ -> 200") && ++posts == 2 ? HomePageTests.Later("text LoginLabel\nclick Login\ntext Plan\nclose") : null);

            Assert.Equal(0, code);
            Assert.Contains("Browser: the page shows 邮箱或密码错误", log);
            Assert.Contains("[Player] text LoginLabel: 登录/注册", log);
            Assert.Contains("[Player] text LoginLabel: 演示用户", log);
            Assert.Contains("[Player] text Plan: 当前版本:免费版", log);
        }

        // 1 (web) and 3. The top bar's login button opens the web login page (EwbLogin); the page hands the sign-in
        // service's answer to the client, which logs in. Then a frame rate above 24 (paid plans) is refused for this unpaid
        // account: the choice falls back to 24 and the purchase page (EwbUpgrade, with the user's id and token) opens.
        [Fact]
        public void WebLoginThenAPaidFrameRateIsRefusedAndOpensThePurchasePage()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                Account.account.Logout();
                VisionHelper.SysConfig["Account"]["AutoLogin"].Set(false);
                // the home page's web pages (EwbManager) and the top bar's account buttons, as the scenes hold them
                var ewb = new GameObject("EwbManager", typeof(RectTransform)).AddComponent<EwbManager>();
                foreach (var name in new[] { "ZalneFenAds", "ZalneFenUpgrade", "zalnefenLogin", "zalnefenPurchase" })
                {
                    var root = Child<RectTransform>(ewb, name + "Root").gameObject;
                    SetField(ewb, name == "zalnefenLogin" ? "ZalnefenLoginRoot" : name == "zalnefenPurchase" ? "ZalnefenPurchaseRoot" : name + "Root", root);
                    SetField(ewb, name, Child<Browser>(root.transform, name));
                }
                foreach (var name in new[] { "visionUpgradeWindow", "ZalneFenUpgradeTips", "Mask" })
                    SetField(ewb, name, Child<RectTransform>(ewb, name).gameObject);
                var bar = new GameObject("ControlBoxUserConduct", typeof(RectTransform)).AddComponent<ControlBoxUserConduct>();
                bar.Form = Child<Button>(bar, "form");
                bar.Upgrade = Child<Button>(bar, "upgrade");
                bar.Login = Child<Button>(bar, "login");
                bar.LoginLabel = Child<Text>(bar.Login, "label");
                bar.LoginLabel.gameObject.AddComponent<ButtonColor>();
                EngineHost.Step();
                Assert.Equal("登录/注册", bar.LoginLabel.text);

                bar.Login.onClick.Invoke();
                var loginPage = Field<Browser>(ewb, "zalnefenLogin");
                Assert.True(Until(() => loginPage.IsLoaded));
                Assert.Equal("https://www.vendor.example/account/?app=YOUR_APP_ID", loginPage.Url);
                // the page's part: it sends the email and password the user typed there, and hands over the answer
                string answer;
                using (var web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    answer = web.UploadString("http://www.vendor.example/meiyan/clientapi/login/", "umail=demo%40vision.example&upass=demo123");
                }
                loginPage.CallFunction("window.wczhLogin", new JSONNode("1|" + Convert.ToBase64String(new RC4("YOUR_RESPONSE_KEY").Encrypt(answer))));
                Assert.Equal(AccountState.已登录, Account.account.AccountState);
                Assert.False(Field<GameObject>(ewb, "ZalnefenLoginRoot").activeSelf);
                EngineHost.Step();
                Assert.Equal("演示用户", bar.LoginLabel.text);
                Assert.True(bar.Upgrade.gameObject.activeSelf);

                // the page hands over the auto-login token and the password to remember: the page gets the password back,
                // and the next login page, with auto-login on, carries the token
                var cfg = VisionHelper.SysConfig;
                loginPage.CallFunction("window.setAutologinToken", new JSONNode("tk_7f3e9a0c5d"));
                loginPage.CallFunction("window.setRememberPassword", new JSONNode("demo123"));
                loginPage.CallFunction("window.getRememberPassword");
                Assert.Equal("[\"demo123\"]", loginPage.Calls.Last(c => c.Key == "window.clientSetRememeberPassword").Value);
                cfg["Account"]["AutoLogin"].Set(true);
                EwbManager.Login();
                Assert.True(Until(() => loginPage.IsLoaded && loginPage.Url.Contains("autologin")));
                Assert.Equal("https://www.vendor.example/account/?app=YOUR_APP_ID&autologin=tk_7f3e9a0c5d", loginPage.Url);
                foreach (var key in new[] { "usrtoken", "Password" }) cfg["Account"][key].Set("");
                cfg["Account"]["AutoLogin"].Set(false);
                cfg.Flush(); // later starts remember no one

                // the video output's frame rates, 24, 30 and 60; the user picks 60
                var frameRate = new GameObject("FrameRate", typeof(RectTransform)).AddComponent<VideoOutputFramerateConfig>();
                var cfgType = typeof(VideoOutputFramerateConfig).GetNestedType("FPSCfg", BindingFlags.NonPublic);
                var connecters = Array.CreateInstance(cfgType, 3);
                var toggles = new Toggle[3];
                for (int i = 0; i < 3; i++)
                {
                    float rate = new[] { 24, 30, 60 }[i];
                    toggles[i] = Child<Toggle>(Child<RectTransform>(frameRate, rate + "fps"), "toggle");
                    var c = Activator.CreateInstance(cfgType, new object[] { toggles[i] });
                    cfgType.GetField("Count").SetValue(c, rate);
                    connecters.SetValue(c, i);
                }
                SetField(frameRate, "connecters", connecters);
                toggles[0].isOn = true;
                EngineHost.Step();
                toggles[2].isOn = true;
                Assert.Equal(24f, frameRate.Fps);
                Assert.True(toggles[0].isOn);
                Assert.False(toggles[2].isOn);
                var purchase = Field<Browser>(ewb, "zalnefenPurchase");
                Assert.True(Until(() => purchase.IsLoaded));
                Assert.True(Field<GameObject>(ewb, "ZalnefenPurchaseRoot").activeSelf);
                Assert.Equal("https://www.vendor.example/client/webpage/purchase/v2?app=YOUR_APP_ID&userId=10001&userToken=" + Account.account.User.Token, purchase.Url);
                Assert.Contains("升级魅演3D", purchase.Source);
            }
        }

        // From the start, signed in with the remembered (unpaid) account: in the editor, the model library's network
        // assets (a paid choice) are refused and open the purchase page on the editor scene's own web pages (EwbManager); so
        // is the output's 60 fps: its purchase page opens a second time.
        [Fact]
        public void PaidChoiceInTheEditorOpensThePurchasePageThere()
        {
            var cfg = VisionHelper.SysConfig;
            cfg["Account"]["Email"].Set("demo@vision.example");
            cfg["Account"]["Password"].Set(Convert.ToBase64String(new RC4("YOUR_RC4_KEY").Encrypt("demo123")));
            cfg.Flush();
            try
            {
                int pages = 0;
                var (_, log) = StartTests.RunPlayer("mode=high", line =>
                    line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                    line.Contains("[Player] scene 2 (Editor) loaded") ? HomePageTests.Later("click Network") :
                    line.Contains("purchase/v2?") && ++pages == 1 ? "click Output\nclick 60fps/toggle" :
                    line.Contains("purchase/v2?") ? "find ZalnefenPurchaseRoot\nfind 24fps/toggle" : null, // the second: 60 fps refused
                    done: all => all.Contains("[Player] find 24fps/toggle"));
                Assert.Matches(@"GET https://www\.vendor\.example/client/webpage/purchase/v2\?app=YOUR_APP_ID&userId=10001&userToken=\w+ -> 200", log);
                Assert.Contains("[Player] found EwbManager/ZalnefenPurchaseRoot\n", log.Replace("\r", ""));
            }
            finally
            {
                cfg["Account"]["Email"].Set("");
                cfg["Account"]["Password"].Set("");
                cfg.Flush(); // later starts remember no one
            }
        }
    }
}
