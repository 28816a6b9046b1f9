using CalraRio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the current account's name, plan and avatar, with upgrade, change-mail and logout buttons.
/// SetOn activates the singleton and refreshes it from the given account, or from the shared
/// Account.account when none is passed. Logging out refreshes it again from the now logged-out
/// account.
/// </summary>
public class AccountStatePanel : MonoUISingleton<AccountStatePanel>
{

    public Text Name;
    public Text Plan;
    public Button Upgrade;
    public Button changeMail;
    public Button logOut;
    public Button close;
    [SerializeField] RawImage HeadRawImg;

    [SerializeField]
    MaskableGraphic header;
    public static void SetOff()
    {
        MonoUISingleton<AccountStatePanel>.singleton.gameObject.SetActive(false);
    }
    public static void SetOn(EvravelAccount account = null)
    {
        if (account == null)
            account = Account.account;

        MonoUISingleton<AccountStatePanel>.singleton.gameObject.SetActive(true);
        MonoUISingleton<AccountStatePanel>.singleton.UpdateAccountInfo(account);
    }

    protected void Start()
    {
        Upgrade.onClick.AddListener(OpenUpgragePage);
        changeMail.onClick.AddListener(OpenWebSite);
        logOut.onClick.AddListener(userLogout);
        close.onClick.AddListener(() => SetOff());
        SetOff();
    }

    void userLogout()
    {
        Account.account.Logout();
        UpdateAccountInfo(Account.account);
    }

    void OpenUpgragePage()
    {
        CalraRio.Windows.OpenInBrowser(Global.UpgradeUrl);
    }
    void OpenWebSite()
    {
        CalraRio.Windows.OpenInBrowser(@"http://www.vendor.example/center/security");
    }

    public void UpdateAccountInfo(EvravelAccount account)
    {
        // For a logged-in user the avatar is downloaded only while the default header graphic is
        // active; when the texture arrives the header is hidden, so later refreshes skip the
        // download. A null texture leaves the default header in place.
        var isValidUser = account.AccountState == AccountState.已登录;
        if (isValidUser)
        {
            if (header.gameObject.activeInHierarchy)
            {
                Debug.Log(account.User.uimage);
                DownloadHelper.DownloadThumbnailAsync(account.User.uimage, (t) => {
                    if (!t) return;
                    t.wrapMode = TextureWrapMode.Repeat;

                    HeadRawImg.transform.parent.gameObject.SetActive(true);
                    header.gameObject.SetActive(false);
                    HeadRawImg.texture = t;
                });
            }    

        }
        else
        {
            HeadRawImg.transform.parent.gameObject.SetActive(false);
            HeadRawImg.texture = null;
            header.gameObject.SetActive(true);
        }

        // When not logged in, the name field shows the name of the account state value.
        Name.text = isValidUser ? account.User.userName : account.AccountState.ToString();
        Plan.text = isValidUser ? "当前版本:" + account.User.Plan : "请先登录";
        // When this access check passes the upgrade button is hidden; otherwise it is shown and,
        // like change-mail and logout, enabled only for a logged-in user.
        if (VisionApp.AccessRightNowindow("3"))
        {
            Upgrade.gameObject.SetActive(false);
            changeMail.interactable = logOut.interactable = isValidUser;
        }
        else
        {
            Upgrade.gameObject.SetActive(true);
            Upgrade.interactable = changeMail.interactable = logOut.interactable = isValidUser;
        }
    }
}
