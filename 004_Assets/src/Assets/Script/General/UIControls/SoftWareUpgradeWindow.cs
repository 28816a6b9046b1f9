/*
 * Singleton upgrade prompt built on a VisionWindow. The static call formats a message about the
 * user's account state and the required plan. It writes that message into the log text, recentres
 * the window and opens it. Start wires the buttons and the window-state event, sizes the mask to
 * twice the screen, and closes the window so it starts hidden. The upgrade button opens a store
 * page in the browser and closes the window; cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(VisionWindow))]
public class SoftWareUpgradeWindow : MonoUISingleton<SoftWareUpgradeWindow>
{
    private VisionWindow window;
    [SerializeField]
    private Button cancel;
    [SerializeField]
    private Button Upgrade;
    [SerializeField]
    private Text logtxt;
    [SerializeField]
    private RectTransform mask;

    [System.Obsolete("使用Ewb中的呼出指令替代")]
    public static void ShowUpgradePage(string needs)
    {
        // {0} receives the account sentence and {1} the required plan, which rich-text tags
        // enlarge and colour red.
        string text = "{0}，当前内容需要<size=+14><color=red>{1}</color></size>才能下载，请您升级账号、登陆，或者选用其他内容；";
        text = string.Format(text, GetAccountString(), needs);
        singleton.SetOn(text);
    }

    private static string GetAccountString()
    {
        // Any state other than logged-in produces the not-logged-in sentence instead of a plan
        // name.
        if (VisionApp.Account.AccountState != AccountState.已登录)
        {
            return "您尚未登录";
        }
        return string.Format("您当前的版本是：{0}", VisionApp.Account.User.Plan);
    }

    private void SetOn(string source)
    {
        this.logtxt.text = source;
        // Recentred before opening so the prompt appears at its parent's origin wherever it was
        // left.
        transform.localPosition = Vector3.zero;
        window.Open();
    }

    protected void Start()
    {
        this.window = GetComponent<VisionWindow>();
        this.window.OnWindowStateChanged.AddListener(OnWindowStateChaged);
        this.cancel.onClick.AddListener(OnCancelUpgradeClicked);
        // Twice the screen width and height, centred at local zero, so the mask reaches past every
        // edge of a window centred on screen.
        this.mask.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
        this.mask.localPosition = Vector3.zero;
        this.Upgrade.onClick.AddListener(OnUpradeClicked);
        this.window.Close();
    }

    private void OnUpradeClicked()
    {
        CalraRio.Windows.OpenInBrowser(@"http://store.example/buy");
        window.Close();
    }

    private void OnCancelUpgradeClicked()
    {
        this.window.Close();
    }

    private void OnWindowStateChaged(bool arg0)
    {
    }
}
