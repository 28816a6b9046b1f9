using CalraRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Top-bar account controls. The form button opens the user's homepage by uName, the upgrade button
/// goes through EwbManager.Purchase, and the login button opens the state panel when logged in and
/// the login panel otherwise. Update restyles the login button every frame from the login state and
/// shows the user name or a login prompt.
/// </summary>
public class ControlBoxUserConduct : MonoBehaviour
{
    public Button Form;
    public Button Upgrade;
    public Button Login;
    public Text LoginLabel;
    ButtonColor txtColor;

    public static bool Logined { get { return Account.account.AccountState == AccountState.已登录; } }

    private void Start()
    {
        Form.onClick.AddListener(OpenForm);
        Upgrade.onClick.AddListener(OpenUpgragePage);
        Login.onClick.AddListener(OpenLoginPanel);
        // Expected on the label, since Update uses it without a null check.
        txtColor = LoginLabel.GetComponent<ButtonColor>();
    }

    void OpenUpgragePage()
    {
        EwbManager.Purchase();
    }
    void OpenForm()
    {
        CalraRio.Windows.OpenInBrowser(string.Format("http://www.vendor.example/homepage/{0}", Account.account.User.uName));
    }
    void OnDestroy()
    {
        Form.onClick.RemoveListener(OpenForm);
        Upgrade.onClick.RemoveListener(OpenUpgragePage);
        Login.onClick.RemoveListener(OpenLoginPanel);
    }

    private void OpenLoginPanel()
    {
        if (Account.account.AccountState == AccountState.已登录)
        {
            AccountStatePanel.SetOn(null);
        }
        else
        {
            AccountLoginPanel.SetOn();
        }

    }
    void Update()
    {
        // Logged in: a solid colored background with white text. Logged out: a transparent
        // background (alpha 0) with dark text taken from txtColor.
        if (Logined)
        {
            var colors = Login.colors;
            colors.normalColor = VisionHelper.ToColor(0xD97D62);
            Login.colors = colors;
            txtColor.NormalColor = Color.white;
            LoginLabel.color = Color.white;
        }
        else
        {
            var colors = Login.colors;
            colors.normalColor = new Color(1, 1, 1, 0);
            Login.colors = colors;
            txtColor.NormalColor = VisionHelper.ToColor(0x2B2F33);
            LoginLabel.color = txtColor.NormalColor;
        }
        // The upgrade button shows only when logged in and the access check fails.
        Upgrade.gameObject.SetActive(Logined ? !VisionApp.AccessRightNowindow("3") : false);
        LoginLabel.text = Logined ? Account.account.User.userName : "登录/注册";
    }
}
