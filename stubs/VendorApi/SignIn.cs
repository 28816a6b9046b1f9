// Stands in for the vendor's sign-in service (POST .../clientapi/login/, .../clientapi/register and
// .../clientapi/activate, the activation mail, with the form fields umail and upass): it answers from its own small list of accounts (accounts.json beside the data), and every
// account it knows is unpaid (plan 免费版). Registration adds to the list while the server runs.
// The answer is the service's XML: a web-service <string> element holding the escaped result document, whose root has
// Status (1 = done), Message and, for a login, User with the fields of the user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace VendorApi
{
    class SignIn
    {
        const string Unpaid = "免费版";

        class Account
        {
            public long ID;
            public string Email, Password, userName, uName, uimage;
        }

        readonly List<Account> accounts = new List<Account>();

        public SignIn(string listFile)
        {
            if (File.Exists(listFile))
                accounts.AddRange(JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(listFile)));
        }

        public bool Handles(string path)
        {
            string p = path.TrimEnd('/');
            return p.EndsWith("/clientapi/login") || p.EndsWith("/clientapi/register") || p.EndsWith("/clientapi/activate");
        }

        public Response Answer(string path, string form)
        {
            var fields = HttpUtility.ParseQueryString(form);
            string mail = fields["umail"] ?? "", pass = fields["upass"] ?? "";
            lock (accounts)
            {
                string p = path.TrimEnd('/');
                return p.EndsWith("/login") ? Login(mail, pass) : p.EndsWith("/register") ? Register(mail, pass) : Activate(mail);
            }
        }

        Response Login(string mail, string pass)
        {
            var acc = accounts.Find(a => a.Email.Equals(mail, StringComparison.OrdinalIgnoreCase));
            if (acc == null)
                return Result("LoginResult", -1, "账号不存在", null);
            if (acc.Password != pass)
                return Result("LoginResult", 0, "邮箱或密码错误", null);
            var user = new StringBuilder();
            user.Append("<User>");
            Field(user, "ID", acc.ID.ToString());
            Field(user, "Email", acc.Email);
            Field(user, "userName", acc.userName);
            Field(user, "uName", acc.uName);
            Field(user, "uimage", acc.uimage);
            Field(user, "Plan", Unpaid);
            Field(user, "Token", Guid.NewGuid().ToString("N"));
            user.Append("</User>");
            return Result("LoginResult", 1, "登录成功", user.ToString());
        }

        Response Register(string mail, string pass)
        {
            if (mail.IndexOf('@') <= 0 || pass.Length == 0)
                return Result("RegisterResult", -2, "邮箱或密码不正确", null);
            if (accounts.Exists(a => a.Email.Equals(mail, StringComparison.OrdinalIgnoreCase)))
                return Result("RegisterResult", 0, "该邮箱已被注册", null);
            long id = 10001;
            foreach (var a in accounts) id = Math.Max(id, a.ID + 1);
            accounts.Add(new Account { ID = id, Email = mail, Password = pass, userName = mail.Substring(0, mail.IndexOf('@')), uName = "u" + id, uimage = "http://files.vendor.example/avatar/default.png" });
            return Result("RegisterResult", 1, "注册成功，请查收激活邮件", null);
        }

        // No mail is sent: a known address is answered as sent.
        Response Activate(string mail)
        {
            return accounts.Exists(a => a.Email.Equals(mail, StringComparison.OrdinalIgnoreCase))
                ? Result("ActivateResult", 1, "激活邮件已发送到 " + mail, null)
                : Result("ActivateResult", -1, "账号不存在", null);
        }

        static void Field(StringBuilder sb, string name, string value) =>
            sb.AppendFormat("<{0}>{1}</{0}>", name, SecurityElement.Escape(value ?? ""));

        static Response Result(string root, int status, string message, string inner)
        {
            var doc = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            doc.AppendFormat("<{0}><Status>{1}</Status><Message>{2}</Message>{3}</{0}>", root, status, SecurityElement.Escape(message), inner);
            string xml = "<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(doc.ToString()) + "</string>";
            return new Response(200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        }
    }
}
