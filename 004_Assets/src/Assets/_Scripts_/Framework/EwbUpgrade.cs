/*
 * Shows this object and loads the purchase page, with the app key, the current account's user id
 * and its access token as query parameters; init does nothing, so only browser must be set before
 * Upgrade.
 */
using CalraRio.Unity.Common;
using LitJson;
using System.Web;
using System.IO.Compression;
using System.Media;
using System.Xml.Serialization;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine;

namespace Scripts.Ewb
{
    public class EwbUpgrade : MonoBehaviour
    {//升级界面
        internal Browser browser;
        internal void init()
        {
        }

        internal void Upgrade()
        {
            this.gameObject.SetActive(true);
            var host = ("https://www.vendor.example");
            var uri = ("/client/webpage/purchase/v2");
            EvravelAccount acc = VisionApp.Account;
            var token = acc.User.AccessToken();
            var userId = acc.User.ID.ToString();
            var appKey = "YOUR_APP_ID";
            var url = host + uri + "?app=" + appKey + "&userId=" + userId + "&userToken=" + token;
            browser.LoadURL(url, true);
        }
    }
}
