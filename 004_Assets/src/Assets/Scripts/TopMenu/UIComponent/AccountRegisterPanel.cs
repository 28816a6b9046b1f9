using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registration dialog that copies the email and the confirmation password into Account and calls
/// Account.Regsiter, showing a success message for result 1 and Account.log otherwise. Update
/// checks every frame that the terms toggle is on and both password fields are non-empty and equal
/// before it enables the button and Enter submission, and it shows a validation message.
/// </summary>
public class AccountRegisterPanel : MonoUISingleton<AccountRegisterPanel>
{
    public TMP_InputField Email;
    public TMP_InputField Passwd;
    public TMP_InputField ComfirmPasswd;
    public Text Log;
    public Button Register;
    public Toggle hasReadItems;

    public Button goLogin;
    public Button Close;

    public static void SetOff()
    {
        MonoUISingleton<AccountRegisterPanel>.singleton.gameObject.SetActive(false);
    }
    public static void SetOn()
    {
        MonoUISingleton<AccountRegisterPanel>.singleton.gameObject.SetActive(true);
    }

    protected void Start()
    {
        Log.text = string.Empty;
        Register.onClick.AddListener(RegisterUser);
        goLogin.onClick.AddListener(() =>
        {
            SetOff();
            AccountLoginPanel.SetOn();
        });
        Close.onClick.AddListener(() => { SetOff(); });
        SetOff();
    }


    private void RegisterUser()
    {
        // The confirmation field is used because Update allows registering only when it equals
        // Passwd.
        Account.SetPasswd(ComfirmPasswd.text);
        Account.SetEmail(Email.text);
        Account.Regsiter((a, b) =>
        {
            if (a == 1)
            {
                Log.text = "恭喜注册成功,快点去登录吧";
            }
            else
            {
                Log.text = Account.log;
            }
        });
    }

    void Update()
    {
        // e.g. Passwd "abc", confirmation "abc" and the toggle on enable the button; a
        // confirmation of "ab" disables it.
        Register.interactable = hasReadItems.isOn && !string.IsNullOrEmpty(Passwd.text) && Passwd.text.Equals(ComfirmPasswd.text);
        if (Passwd.isFocused && string.IsNullOrEmpty(Passwd.text))
        {
            Log.text = "密码不能为空";
        }
        else if (!Passwd.text.Equals(ComfirmPasswd.text))
        {
            Log.text = "前后输入的密码不匹配";
        }
        else if (Log.text == "前后输入的密码不匹配")
        {
            Log.text = string.Empty;
        }

        if (UserInputUtility.GetDown(KeyCode.Tab))
        {
            CheckTabClick();
        }
        // Enter submits only while the button is enabled, so keyboard submission goes through the
        // same checks.
        if (Register.interactable)
        {
            if (UserInputUtility.GetDown(KeyCode.Return))
            {
                RegisterUser();
            }
        }
    }

    /// <summary>
    /// Tab moves focus from email to password, then to the confirmation, then to the register
    /// button.
    /// </summary>
    private void CheckTabClick()
    {
        if (Email.isFocused)
        {
            Email.DeactivateInputField();
            Passwd.ActivateInputField();
        }
        else if (Passwd.isFocused)
        {
            Passwd.DeactivateInputField();
            ComfirmPasswd.ActivateInputField();
        }
        else if (ComfirmPasswd.isFocused)
        {
            ComfirmPasswd.DeactivateInputField();
            Register.Select();
        }
    }
}
