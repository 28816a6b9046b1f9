/*
 * Holds the client's signed-in account and runs login through EvravelAccountUtility.AsyncLogin.
 * The returned user is stored, and AccountState, GetAccountType, GetEmailAddr and the interface
 * GetType all read from it. Email and passwd must be set before Login, since it reads them. Logout
 * clears the user. The register path posts the same two fields on a background thread and parses a
 * nested XML reply, while get_LoginXml decodes its reply before returning it.
 */
using RestSharp;

using System;
using System.Threading;
using System.Web;
using System.Xml;

using UnityEngine;
using UnityEngine.Networking;

public class EvravelAccount : IEvravelAccount
    {
        public readonly RestClient client = new RestClient();

        [Obsolete("Using LoginAddr and RegisterAddr instead.", true)]
        public string ServerAddr { private get; set; }

        private string loginAddr => $"https://www.account-service.example/clientapi/login/";
        private string registerAddr => $"https://www.account-service.example/clientapi/register";

        public EvravelUser User { get; private set; }

        /// <summary>
        /// Derived only from User: non-null gives 已登录 and null gives 未登录, so it changes through
        /// SetUser, Login and Logout.
        /// </summary>
        public AccountState AccountState
        {
            get
            {
                if (User != null)
                    return AccountState.已登录;
                return AccountState.未登录;
            }
        }

        public string Email { get; set; }
        public string passwd { private get; set; }
        
        
        private static readonly string rcpass = "<RC4_KEY>";

        internal void SetUser(EvravelUser user)
        {
            User = user;
        }
        
        /// <summary>
    /// 尝试登录
    /// </summary>
        public void Login(Action<int, string> onloginResponse)
        {
            EvravelAccountUtility.AsyncLogin(Email, passwd, (status, message, user) =>
            {
                 // Only status 1 counts as success. Any other status sets User to null, so a
                 // failed retry also drops an earlier login. The callback runs after User is
                 // updated, so callers see the new state.
                 if(status==1)
                 {
                    User = user;
                    onloginResponse.Invoke(status, message);
                 }
                 else
                 {
                    User = null;
                    onloginResponse.Invoke(status, message);
                }
            });
        }

        public AccountState GetAccountState()
        {
            return this.AccountState;
        }

        public AccountType GetAccountType()
        {
            // Enum.Parse is case-sensitive and throws if Plan is not an AccountType member name.
            // It reads User, so it needs a completed login.
            return (AccountType)Enum.Parse(typeof(AccountType), User.Plan);
        }

        public string GetEmailAddr()
        {
            return User.Email;
        }
        public string GetState()
        {
            return GetAccountState().ToString();
        }

        internal void SetAccountState(AccountState state)
        {

        }

    [Obsolete("弃用了", true)]
    public void Login(Action<int, string> onloginResponse,
            string email, string passwd)
        {
            Email = email;
            this.passwd = passwd;
            Login(onloginResponse);
        }

    /// <summary>
    /// 尝试注册
    /// </summary>
    [Obsolete("弃用了", true)]
    public void Register(Action<int, string> onregisterResponse)
        {
            // The request and the callback run on a background thread, not the caller's thread.
            // IsBackground lets the process exit without waiting for it.
            new Thread(() =>
            {
                string xml = get_RegisterXml();
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                // The reply is XML whose first node holds a text value that is itself an XML
                // document. The last node of that inner document carries the Status and Message
                // elements.
                var info = doc.FirstChild.ChildNodes[0].Value;

                var innerDoc = new XmlDocument();
                innerDoc.XmlResolver = null;
                innerDoc.LoadXml(info);
                var nodeRoot = innerDoc.LastChild;

                int status = int.Parse(nodeRoot["Status"].InnerText);
                string message = nodeRoot["Message"].InnerText;
                onregisterResponse.Invoke(status, message);
            })
            { IsBackground = true }.Start();
        }

    [Obsolete("弃用", true)]
        public void Register(Action<int, string> onregisterResponse,
            string email, string passwd)
        {
            Email = email;
            this.passwd = passwd;
            Register(onregisterResponse);
        }
    


    string IEvravelAccount.GetType()
    {
        return User.Plan;
    }

    private string get_LoginXml()
        {
            var request = new RestRequest(loginAddr, Method.POST);

            request.AddParameter("umail", Email);

            request.AddParameter("upass", passwd);

            string origincontent = client.Execute(request).Content;

            // The body is Base64 text. Its bytes are decrypted with rcpass, then HTML-decoded into
            // the login XML.
            var b = Convert.FromBase64String(origincontent);

            var result = HttpUtility.HtmlDecode(new CalraRio.Security.RC4(rcpass).Decrypt(b));
            return result;
        }

        private string get_RegisterXml()
        {
            var request = new RestRequest(registerAddr, Method.POST);
            request.AddParameter("umail", Email);

            request.AddParameter("upass", passwd);

            var result = client.Execute(request).Content;
            
            return result;
        }

        public void Logout()
        {
            // Setting the user to null makes AccountState report 未登录.
            this.SetUser(null);
        }
    
}
