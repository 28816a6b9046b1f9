/*
 * Holds app-wide helpers and the account session state. Global builds resource-query URLs, exposes
 * shader keyword and property names, translates animation names through the editor config and
 * sends log lines to the reporter console. Account keeps the email and password typed into the
 * panels, starts asynchronous login or registration through the account utility, and publishes a
 * status text in log. After each response a coroutine clears that text once ten seconds have
 * passed. The static HasRun flag keeps that coroutine to a single instance, so later responses
 * only push its deadline forward.
 */
using CalraRio.Unity;
using System;
using System.Collections;
using UnityEngine;
internal static class Global
{
    public static Vision.Config.EditorConfig EditorConf { get; set; }

    /// <summary>
    /// Fills the category-detail template with catid, version, page and pageSize in that order,
    /// then appends a search parameter only when a keyword is given; e.g. catid 3, version 2, page
    /// 1, pageSize 20 and keyword "tree" end in "&amp;pagesize=20&amp;search=tree".
    /// </summary>
    internal static string GetTemplateDetail(int catid, int version, int page, int pageSize, string keyword = "")
    {
        var sb = new System.Text.StringBuilder();
        sb.Append(string.Format(TemplateCategoryDetail, catid, version, page, pageSize));
        sb.Append(GetSearKeyword(keyword));

        return sb.ToString();
    }

    /// <summary>
    /// Null or empty keywords return an empty string, so no search parameter is added; a non-empty
    /// keyword is inserted as is, with no URL escaping.
    /// </summary>
    private static string GetSearKeyword(string keyword)
    {
        if (string.IsNullOrEmpty(keyword))
        {
            return string.Empty;
        }
        return string.Format("&search={0}", keyword);
    }

    public class ShaderNames
    {
        public const string UNDERLAY = "UNDERLAY_ON";
        public const string _UnderlayOffsetX = "_UnderlayOffsetX";
        public const string _UnderlayOffsetY = "_UnderlayOffsetY";
        public const string _UnderlayColor = "_UnderlayColor";
        public const string _UnderlayDilate = "_UnderlayDilate";
        public const string _UnderlaySoftness = "_UnderlaySoftness";
    }

    public const string UpgradeUrl = "http://www.vendor.example/meiyan/buy";
    public const string OnlineHelpUrl = "http://www.vendor.example/help-517.html";
    public const string ProductUrl = "http://www.vendor.example/meiyan/";
    public const string WelcomeUrl = "http://www.vendor.example/client/webpage/meiyan-promotion.html";
    public const string LoginServer = "https://www.vendor.example/meiyan/clientapi/login/";
    public const string RegisterServer = "https://www.vendor.example/meiyan/clientapi/register";

    public const string TemplateTaxonomy = "http://www.vendor.example/client/resource/fsvs-template2/taxonomy";
    public const string TemplateCategoryDetail = "http://www.vendor.example/client/resource/fsvs-template2?catid={0}&version={1}&page={2}&pagesize={3}";
    public const string SkyboxTaxonomy = "http://www.vendor.example/client/resource/fsvs-skybox/taxonomy";
    public const string SkyboxCategoryDetail = "http://www.vendor.example/client/resource/fsvs-skybox?catid={0}&page={1}&pagesize={2}";
    /// <summary>
    /// Characters rejected in a file name; the second set leaves out slash, backslash and colon, so
    /// it can be checked against a whole path.
    /// </summary>
    public const string FilePathNotLeagelChars = "<>/\\|:\"*?";
    public const string FilePathNotLeagelCharsSan = "<>|\"*?";
    /// <summary>
    /// Depends on EditorConf having been assigned before the first call.
    /// </summary>
    internal static string GetAnimateNameTranslate(string name)
    {
        return Global.EditorConf.GetTranslateCH(name);
    }

    public static GlobalEvents Event { get; private set; } = new GlobalEvents();
    /// <summary>
    /// Each method forwards the message to the reporter console with an empty stack trace and the
    /// matching LogType.
    /// </summary>
    public static class Log
    {
        internal static void Warning(string v)
        {
            Vision.Reporter.VisionReporterUtility.Console.
                       Application_logMessageReceived(v, string.Empty, LogType.Warning);
        }

        internal static void Normal(string v)
        {
            Vision.Reporter.VisionReporterUtility.Console.
                                Application_logMessageReceived(v, string.Empty, LogType.Log);
        }

        internal static void Error(string v)
        {
            Vision.Reporter.VisionReporterUtility.Console.
                       Application_logMessageReceived(v, string.Empty, LogType.Error);
        }
    }
}

class GlobalEvents
{
    public Action GetEvent(string eventName)
    {
        return null;
    }
}

public static class Account
{
    /// <summary>
    /// Deadline after which clearLogIn10s empties log; each login or register response moves it to
    /// ten seconds from that moment.
    /// </summary>
    static System.DateTime Offtime;
    /// <summary>
    /// True while clearLogIn10s is running, so a new response only extends Offtime instead of
    /// starting a second coroutine.
    /// </summary>
    static bool HasRun;
    static string email;
    static string passwd;

    public static bool RememberLogin { get; set; }
    public static string log { get; private set; }
    public static EvravelAccount account { get { return VisionApp.Account; } }
    /// <summary>
    /// Writes the email both to the local field read by Login and Regsiter and to the shared
    /// account object.
    /// </summary>
    public static void SetEmail(string _email)
    {
        email = account.Email = _email;
    }
    public static void SetPasswd(string _passwd)
    {
        passwd = _passwd;
    }
    /// <summary>
    /// Sends the email and password last set through SetEmail and SetPasswd. On response it picks a
    /// success or failure text from rid (1 means success) and stores the returned user. The rest is
    /// queued through CoroutineHelper.PushJob, so the timer and the callback run through the
    /// coroutine helper rather than directly in the response callback. Inside that job log is set
    /// to msg, so the text chosen from rid is replaced by the server message.
    /// </summary>
    public static void Login(Action<int,string> onloginResponse)
    {
        log = "登陆中";
        EvravelAccountUtility.AsyncLogin(email, passwd, (rid, msg, user) =>
        {
            log = rid == 1 ? "登录成功" : $"失败:{rid},请咨询客服人员或者查阅相关文档";
            account.SetUser(user);
            CoroutineHelper.PushJob(() =>
            {
                Offtime = System.DateTime.Now + new System.TimeSpan(0, 0, 10);
                if (!HasRun)
                {
                    CoroutineHelper.Run(clearLogIn10s());
                }
                log = msg;
                onloginResponse(rid, msg);
            });
        });
    }

    internal static void TouchUser(EvravelUser user)
    {
        account.SetUser(user);       
    }

    /// <summary>
    /// Unlike Login, this callback does not go through CoroutineHelper.PushJob and does not store a
    /// user; it only arms the clear timer, shows msg and calls back.
    /// </summary>
    public static void Regsiter(Action<int, string> onRegisterResponse)
    {
        log = "注册中";
        EvravelAccountUtility.AsyncRegister(email, passwd, (rid, msg) =>
        {
            Offtime = System.DateTime.Now + new System.TimeSpan(0, 0, 10);
            if (!HasRun)
            {
                CoroutineHelper.Run(clearLogIn10s());
            }
            log = msg;
            onRegisterResponse(rid, msg);
        });
    }

    /// <summary>
    /// Polls once per frame until the current Offtime passes, so a deadline extended in the
    /// meantime keeps it waiting. It then clears log and resets HasRun. The guard at the top makes
    /// a second start exit at once while one is running.
    /// </summary>
    static IEnumerator clearLogIn10s()
    {
        if (HasRun) yield break;
        HasRun = true;
        while (Offtime > System.DateTime.Now)
        {
            yield return new WaitForEndOfFrame();
        }
        log = string.Empty;
        HasRun = false;
    }
}
