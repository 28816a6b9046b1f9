/*
 * Runs the embedded browser panels for ads, upgrade pricing, login and purchase. The static entry
 * points reach them through the instance stored in Start. Start hides the ads, tips and upgrade
 * panels, shows the vision upgrade window, routes pop-up windows from every Browser to the system
 * browser, and attaches the login and upgrade helper components. Each frame, Update shows the
 * shared Mask while any panel is active. Login and Purchase dereference singleton directly, so
 * Start must have run before they are called.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using CalraRio;
using CalraRio.Unity.Common;
using CalraRio.Unity;

public class EwbManager : MonoBehaviour
{
    static EwbManager singleton;
    [SerializeField] Browser ZalneFenAds;
    [SerializeField] GameObject ZalneFenAdsRoot;
    [SerializeField] GameObject visionUpgradeWindow;

    [SerializeField] Browser ZalneFenUpgrade;
    [SerializeField] GameObject ZalneFenUpgradeRoot;
    [SerializeField] GameObject ZalneFenUpgradeTips;

    [SerializeField] GameObject ZalnefenLoginRoot;
    [SerializeField] GameObject ZalnefenPurchaseRoot;

    [SerializeField] Browser zalnefenLogin;
    [SerializeField] Browser zalnefenPurchase;

    [Header("Others")]
    [SerializeField] GameObject Mask;

    Scripts.Ewb.EwbLogin login;
    Scripts.Ewb.EwbUpgrade upgrade;

    public static void OpenAdsPage()
    {
        // The null-conditional makes this call do nothing before Start has set singleton.
        singleton?.OpenAdsPages();
    }

    public static void ShowUpgradeWindow()
    {
        singleton?.OpenUpradePages();
    }

    public static void Login()
    {
        singleton.OpenLoginPage();
    }
    public static void Purchase()
    {
        singleton.OpenPurchasePage();
    }

    public static bool UpgradeWindowInOn
    {
        // Returns false when no instance exists; Unity's bool conversion also treats a destroyed
        // instance as missing.
        get { return singleton && singleton.ZalneFenUpgradeRoot.activeInHierarchy; }
    }

    private void Start()
    {
        singleton = this;
        ZalneFenUpgradeTips.SetActive(false);
        ZalneFenAdsRoot.SetActive(false);
        ZalneFenUpgradeRoot.SetActive(false);
        visionUpgradeWindow.SetActive(true);

        // Ads
        ZalneFenAds.SetNewWindowHandler(Browser.NewWindowAction.NewBrowser, new InVisibleBrowser());

        // Purchase
        zalnefenLogin.SetNewWindowHandler(Browser.NewWindowAction.NewBrowser, new InVisibleBrowser());
        zalnefenPurchase.SetNewWindowHandler(Browser.NewWindowAction.NewBrowser, new InVisibleBrowser());
        ZalneFenUpgrade.SetNewWindowHandler(Browser.NewWindowAction.NewBrowser, new InVisibleBrowser());

        // These components are added at runtime, so login and upgrade exist only after Start;
        // OpenLoginPage and OpenPurchasePage rely on this.
        login = ZalnefenLoginRoot.AddComponent<Scripts.Ewb.EwbLogin>();
        login.browser = zalnefenLogin;
        login.init();
        upgrade = ZalnefenPurchaseRoot.AddComponent<Scripts.Ewb.EwbUpgrade>();
        upgrade.browser = zalnefenPurchase;
        upgrade.init();
    }

    private void Update()
    {
        var canMask = CanMaskShown();
        // SetActive is called only when the wanted state differs, so the mask is not reactivated
        // every frame.
        if (canMask != Mask.activeInHierarchy)
        {
            Mask.SetActive(canMask);
        }
    }

    private bool CanMaskShown()
    {
        return
               ZalneFenAdsRoot.activeInHierarchy ||
               ZalneFenUpgradeTips.activeInHierarchy ||
               ZalneFenUpgradeRoot.activeInHierarchy ||
               ZalnefenLoginRoot.activeInHierarchy ||
               ZalnefenPurchaseRoot.activeInHierarchy ||
               visionUpgradeWindow.activeInHierarchy;
    }

    public void Event_Shake()
    {
        GetComponent<Animation>().CrossFade("EwbShake");
    }

    public void Event_ShowUpgradePage()
    {
        Windows.OpenInBrowser("http://www.product.example/app/buy");
        // Both changes wait the same delay of 1 passed to DoInLater, so the tips appear as the
        // upgrade panel closes.
        CoroutineHelper.DoInLater(() =>
        {
            ZalneFenUpgradeTips.SetActive(true);
        }, 1);
        CoroutineHelper.DoInLater(() =>
        {
            ZalneFenUpgradeRoot.SetActive(false);
        }, 1);
    }

    private void OpenUpradePages()
    {
        ZalneFenUpgradeRoot.SetActive(true);
        ZalneFenUpgrade.LoadURL("http://www.product.example/app-desktop-pricing.html", false);
    }
    private void OpenLoginPage()
    {
        login.Login();
    }
    private void OpenPurchasePage()
    {
        upgrade.Upgrade();
    }

    private void OpenAdsPages()
    {
        ZalneFenAdsRoot.SetActive(true);
        ZalneFenAds.LoadURL("http://www.product.example/client/webpage/app-promotion.html", true);
    }

    /// <summary>
    /// Pop-up handler: creates a hidden 100×100 Browser scaled to zero and waits for a navigation
    /// that yields a URL. It then opens that URL in the system browser and destroys the hidden
    /// object.
    /// </summary>
    class InVisibleBrowser : INewWindowHandler
    {
        public Browser CreateBrowser(Browser parent)
        {
            var _browserObj = new GameObject("[JumpTo System WebBrowser]");
            var browser = _browserObj.AddComponent<Browser>();
            browser.Resize(100, 100);
            browser.transform.localScale = Vector3.zero;
            browser.onNavStateChange += () =>
            {
                var url = browser.Url;
                // Navigation changes with an empty URL are ignored, so the hidden object lives
                // until a real address arrives.
                if (!string.IsNullOrEmpty(url))
                {
                    Debug.Log("sysNav:" + url);
                    Windows.OpenInBrowser(url);
                    Destroy(_browserObj);
                }
            };
            return browser;
        }
    }
}
