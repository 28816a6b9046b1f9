/*
 * Sends account requests as form posts, each on its own background thread, unwraps the service's
 * nested XML reply into a status, a message and a result node, and hands them to a callback. Login
 * callbacks run on that background thread. Registration callbacks are moved to the main thread
 * through CoroutineHelper.PushJob. The resend result is only logged. The email of each post is
 * remembered for resending.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Xml;
using RestSharp;

/// <summary>
/// 账号服务：在后台线程向登录服务提交邮箱与密码（umail/upass），登录的回调在后台线程上执行（Account.Login 自己转回主线程）
/// 服务返回的是 &lt;string&gt; 包着的结果文档：Status（1 为成功）、Message，登录时还有 User
/// </summary>
public static class EvravelAccountUtility
{
    // 同 Global.LoginServer / Global.RegisterServer
    const string LoginServer = "https://www.vendor.example/meiyan/clientapi/login/";
    const string RegisterServer = "https://www.vendor.example/meiyan/clientapi/register";
    const string ActivateServer = "https://www.vendor.example/meiyan/clientapi/activate";
    static readonly RestClient client = new RestClient();
    static string lastEmail;

    /// <summary>
    /// 登录，回调 (状态, 消息, 用户)，失败时用户为 null
    /// </summary>
    public static void AsyncLogin(string email, string passwd, Action<int, string, EvravelUser> onResponse)
    {
        // Empty input is answered at once, on the caller's thread, without any request.
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(passwd))
        {
            onResponse?.Invoke(0, "请输入邮箱和密码", null);
            return;
        }
        // The user is built only when Status is 1; the indexer picks the first child element named
        // User.
        Post(LoginServer, email, passwd, (status, message, result) =>
            onResponse?.Invoke(status, message, status == 1 ? ToUser(result?["User"]) : null));
    }

    /// <summary>
    /// 注册，回调 (状态, 消息) 在主线程上执行（Account.Regsiter 在回调里直接启动协程）
    /// </summary>
    public static void AsyncRegister(string email, string passwd, Action<int, string> onResponse)
    {
        Post(RegisterServer, email, passwd, (status, message, result) => CalraRio.Unity.CoroutineHelper.PushJob(() => onResponse?.Invoke(status, message)));
    }

    /// <summary>
    /// 重新发送激活邮件到最近一次登录或注册用的邮箱
    /// </summary>
    public static void ResendActivateEmail()
    {
        if (string.IsNullOrEmpty(lastEmail))
        {
            UnityEngine.Debug.LogWarning("请先输入邮箱");
            return;
        }
        Post(ActivateServer, lastEmail, null, (status, message, result) => UnityEngine.Debug.Log(message));
    }

    static void Post(string url, string email, string passwd, Action<int, string, XmlNode> onResult)
    {
        // Stored before the thread starts, so even a failed post sets the resend address.
        lastEmail = email;
        new Thread(() =>
        {
            int status;
            string message;
            XmlNode result = null;
            try
            {
                var request = new RestRequest(url, Method.POST);
                request.AddParameter("umail", email ?? string.Empty);
                request.AddParameter("upass", passwd ?? string.Empty);
                var response = client.Execute(request);
                if (!response.IsSuccessful)
                    throw new Exception(response.ErrorMessage ?? ((int)response.StatusCode + " " + response.StatusDescription));
                var doc = new XmlDocument();
                // A null resolver keeps the parser from fetching external entities.
                doc.XmlResolver = null;
                doc.LoadXml(response.Content);
                var inner = new XmlDocument();
                inner.XmlResolver = null;
                // The outer reply's first node carries the result document as text in its first
                // child, and that text is parsed again.
                inner.LoadXml(doc.FirstChild.ChildNodes[0].Value);
                result = inner.LastChild;
                status = int.Parse(result["Status"].InnerText);
                message = result["Message"].InnerText;
            }
            catch (Exception e)
            {
                // Any failure here becomes status 0 with the exception text appended: the
                // transport, a non-success status code, malformed XML, or a missing Status or
                // Message element.
                status = 0;
                message = "无法连接账号服务：" + e.Message;
            }
            onResult(status, message, result);
        })
        { IsBackground = true }.Start();
    }

    static EvravelUser ToUser(XmlNode node)
    {
        if (node == null)
            return null;
        var user = new EvravelUser();
        foreach (XmlNode child in node.ChildNodes)
        {
            // A child element's name must match a public instance property exactly, and unknown
            // elements are skipped; text is converted to the property's type, e.g. ID "42" becomes
            // the long 42.
            var p = typeof(EvravelUser).GetProperty(child.Name, BindingFlags.Public | BindingFlags.Instance);
            if (p != null)
                p.SetValue(user, Convert.ChangeType(child.InnerText, p.PropertyType));
        }
        return user;
    }
}
