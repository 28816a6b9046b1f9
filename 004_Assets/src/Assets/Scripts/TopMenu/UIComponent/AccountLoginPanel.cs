/*
 * Runs the account login panel. On Start it restores the email and stored password from the
 * "Account" config section into Account, wires the buttons and field listeners, then hides the
 * panel. Field edits go straight to Account. The login callback checks the resulting state; if the
 * remember toggle is on, it saves the email and, only for a password typed this session, its
 * encrypted Base64 form. Each frame, Update enables the controls only while the state is 未登录,
 * mirrors Account.log, and lets Tab and Enter move focus.
 */
using CalraRio.Security;
using CalraRio.IO.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AccountLoginPanel : MonoUISingleton<AccountLoginPanel>
{

    private const string section = "Account";

    private static ConfigFile cfg
    {
        get
        {
            return VisionHelper.SysConfig;
        }
    }

    public TMP_InputField EMailInput;
    public TMP_InputField PasswdInput;
    public Text Logtext;
    public Button LoginBtn;
    public Toggle RemenberPasswd;
    public Button ForgetPasswd;
    public Button ActiveAccount;
    public Button RegisterNewAccount;
    public Button close;


    #region 私有字段
    bool hasNewPasswd;
    RC4 coder = new RC4("YOUR_RC4_KEY");
    #endregion
    /// <summary>
    /// Each setter writes the value and flushes the config at once, so every assignment is
    /// persisted.
    /// </summary>
    string f_Email { get { return (string)cfg[section]["Email"]; } set { cfg[section]["Email"].Set(value); cfg.Flush(); } }
    string f_Pass64 { get { return (string)cfg[section]["Password"]; } set { cfg[section]["Password"].Set(value); cfg.Flush(); } }
    protected void Start()
    {
        if (!string.IsNullOrEmpty(f_Email))
        {
            EMailInput.text = f_Email;
            // The stored password goes to Account directly; the field only shows asterisks.
            // Because the value-changed listeners are added later in Start, this assignment does
            // not reach OnSetPasswd, so hasNewPasswd stays false.
            PasswdInput.text = "*********";
            Account.SetEmail(f_Email);
            Account.SetPasswd(GetPlainCode(f_Pass64));
        }

        LoginBtn.onClick.AddListener(LoginAccount);
        ForgetPasswd.onClick.AddListener(Openwebsite);
        ActiveAccount.onClick.AddListener(EvravelAccountUtility.ResendActivateEmail);
        RegisterNewAccount.onClick.AddListener(() => {
            SetOff();
            AccountRegisterPanel.SetOn();
        });
        close.onClick.AddListener(() => {
            SetOff();
        });
        EMailInput.onValueChanged.AddListener(OnSetEmail);
        PasswdInput.onValueChanged.AddListener(OnSetPasswd);
        // The panel starts hidden once wiring is done.
        SetOff();
    }

    private void LoginAccount()
    {
        Account.Login((a, b) =>
        {
            if (Account.account.AccountState == AccountState.已登录)
            {
                if (RemenberPasswd.isOn)
                {
                    f_Email = Account.account.Email;
                    // Without this check, a login that reused the restored password would save the
                    // asterisks shown in PasswdInput over the stored value.
                    if (hasNewPasswd)
                    {
                        f_Pass64 = GetEncryptString(PasswdInput.text);
                    }
                }
                AccountStatePanel.SetOn(Account.account);
                SetOff();
            }
            else
            {
                Debug.Log("登录失败，请重试：" + Account.log);
            }
        });
    }

    private void OnSetPasswd(string passwd)
    {
        // Any edit, including clearing the field, marks the password as new for the next
        // successful login.
        hasNewPasswd = true;
        Account.SetPasswd(passwd);
    }

    private void OnSetEmail(string email)
    {
        Account.SetEmail(email);
    }

    void Update()
    {
        // While the state is anything other than 未登录, every input and the login button are
        // disabled.
        bool loginAllow = Account.account.AccountState == AccountState.未登录;
        LoginBtn.interactable = loginAllow;
        EMailInput.interactable = loginAllow;
        PasswdInput.interactable = loginAllow;
        RemenberPasswd.interactable = loginAllow;
        RegisterNewAccount.interactable = loginAllow;
        Logtext.text = Account.log;

        if (UserInputUtility.GetDown(KeyCode.Tab))
        {
            CheckTabClick();
        }

        if (UserInputUtility.GetDown(KeyCode.Return))
        {
            CheckEnterClick();
        }
    }

    /// <summary>
    /// Enter in the email field moves to the password field, and Enter in the password field
    /// submits; Tab instead selects the login button.
    /// </summary>
    private void CheckEnterClick()
    {
        if (EMailInput.isFocused)
        {
            EMailInput.DeactivateInputField();
            PasswdInput.ActivateInputField();
        }
        else if (PasswdInput.isFocused)
        {
            PasswdInput.DeactivateInputField();
            LoginAccount();
        }
    }

    private void CheckTabClick()
    {
        if (EMailInput.isFocused)
        {
            EMailInput.DeactivateInputField();
            PasswdInput.ActivateInputField();
        }
        else if (PasswdInput.isFocused)
        {
            PasswdInput.DeactivateInputField();
            LoginBtn.Select();
        }
    }

    void Openwebsite()
    {
        CalraRio.Windows.OpenInBrowser("http://vendor.example");
    }

    string GetEncryptString(string plain)
    {
        // The RC4 output bytes are Base64-encoded so they can be stored as config text.
        // GetPlainCode reverses this.
        return System.Convert.ToBase64String(coder.Encrypt(plain));
    }

    string GetPlainCode(string f_Pass64)
    {
        try
        {
            // An empty stored value yields an empty password. Invalid Base64 or a failed decrypt
            // logs a warning and returns the stored text itself.
            if (string.IsNullOrEmpty(f_Pass64))
                return string.Empty;
            var bytes = System.Convert.FromBase64String(f_Pass64);

            return coder.Decrypt(bytes);
        }
        catch
        {
            Debug.LogWarning("Unable to parse passwd");
            return f_Pass64;
        }
    }

    public static void SetOff()
    {
        // Deactivating the GameObject also stops Update from running until the panel is shown
        // again.
        MonoUISingleton<AccountLoginPanel>.singleton.gameObject.SetActive(false);
    }

    public static void SetOn()
    {
        // Showing the panel is delegated to EwbManager.Login rather than activating this object
        // here.
        EwbManager.Login();
    }
}
