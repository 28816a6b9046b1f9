/*
 * Drives the upgrade dialog. A VersionDetail passed to the static SetOn is routed to the single
 * live instance, which is registered in Start and cleared in OnDestroy, so SetOn must not be
 * called before Start has run. The panel shows either an up-to-date message, or the current and
 * offered versions with their update notes. Its buttons open the download page, hand the offered
 * version to objectDao.Add, or just close the window.
 */
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using System.IO.Compression;
using System.Text;
using System;

public class VisionUpgradeWindow : MonoBehaviour
{
    VisionWindow windows;

    public Button Upgrade, Cancel, Ignore;
    public Text VersionInfoText;
    public Text DetailText;
    static VisionUpgradeWindow single;

    public VisionEditorVersion Version { get; private set; }

    void Start()
    {
        windows = GetComponentInChildren<VisionWindow>();
        Upgrade.onClick.AddListener(UpgradeProgram);
        Cancel.onClick.AddListener(CloseWindow);
        Ignore.onClick.AddListener(IgnoreThisVersion);
        single = this;
        windows.Close();
    }

    private void setOn(VersionInfo.VersionDetail obj)
    {
        windows.Open();
        Version = obj.version;
        UpdataPanel(obj.Updates);
    }

    void UpdataPanel(string[] updates)
    {
        // Version is the offered version, compared with VisionEditorVersion's > operator. The
        // Upgrade and Ignore buttons are shown only when it is newer than the running app.
        bool isNeedUpdate = Version > VisionApp.Version;
        Upgrade.gameObject.SetActive(isNeedUpdate);
        Ignore.gameObject.SetActive(isNeedUpdate);

        if (!isNeedUpdate)
        {
            VersionInfoText.text = "当前已是最新版本:\n" + Version;
            DetailText.text = string.Format("当前版本是 {0};已 经是官网最新的版本， 如果您遇到功 能不正常或者其他问题，欢迎加入我们官方QQ群(123456789), 或者联系我们的 客服。", Version);
            return;
        }

        var current = VisionApp.Version;
        var currentStr = string.Format("当前版本：{0}.{1}.{2}.{3} {4}", current.Version, current.Topic, current.Fixed, current.Patch, current.Mark);
        var nextStr = string.Format("最新版本：{0}.{1}.{2}.{3} {4}", Version.Version, Version.Topic, Version.Fixed, Version.Patch, Version.Mark);
        VersionInfoText.text = string.Format("{0}\n{1}", currentStr, nextStr);

        StringBuilder sb = new StringBuilder();
        // Shows at most ten lines. Items 1 to 9 are numbered, and when there are ten or more
        // updates the tenth line is "......" instead of an item. So 12 updates show nine items
        // plus "......", exactly 10 show the same, and 9 show all nine.
        for (int i = 0, count = Mathf.Min(updates.Length, 10); i < count; i++)
        {
            if (i != 9)
                sb.AppendLine(string.Format("{0}. {1}", i + 1, updates[i]));
            else sb.AppendLine("......");
        }
        DetailText.text = sb.ToString();
    }

    void IgnoreThisVersion()
    {
        objectDao.Add(Version);
        CloseWindow();
    }

    void CloseWindow()
    {
        windows.Close();
    }
    void UpgradeProgram()
    {
        CalraRio.Windows.OpenInBrowser("http://vendor.example/meiyan");
        }

    void OnDestroy()
    {
        single = null;
    }

    public static void SetOn(VersionInfo.VersionDetail obj)
    {
        single.setOn(obj);
    }
}
