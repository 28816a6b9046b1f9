using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    public class UpgradeTests
    {
        /// <summary>
        /// worldPositionStays is false, so the child keeps its new local values and sits at the
        /// parent's origin.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // Upgrade check: the vendor API replacement serves a newer version (its upgrade/latest-editor), so the check
        // the launcher runs after the home page opens the upgrade window with the version and its notes; "ignore"
        // records that version, and the next check does not offer it again.
        [Fact]
        public void NewerVersionOpensUpgradeWindowAndIgnoredVersionIsNotOfferedAgain()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                // the user's history (history.db) holds no ignored version yet
                var conn = (SQLite4Unity3d.SQLiteConnection)typeof(objectDao).GetField("Conn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objectDao.Database);
                conn.Execute("delete from VisionEditorVersion");

                // the home page's upgrade window, as the scene holds it
                var root = new GameObject("VisionUpgradeWindow", typeof(RectTransform));
                var upgradeWindow = root.AddComponent<VisionUpgradeWindow>();
                var panel = Child<VisionWindow>(root, "window").gameObject;
                upgradeWindow.Upgrade = Child<Button>(panel, "upgrade");
                upgradeWindow.Cancel = Child<Button>(panel, "cancel");
                upgradeWindow.Ignore = Child<Button>(panel, "ignore");
                upgradeWindow.VersionInfoText = Child<Text>(panel, "version");
                upgradeWindow.DetailText = Child<Text>(panel, "detail");
                DownloadHelper.CheckSUM();
                EngineHost.Step();
                // The panel must start inactive, so that the activeSelf checks below show the
                // check opened it.
                Assert.False(panel.activeSelf);

                // If the method is renamed, GetMethod returns null and Invoke throws.
                var check = typeof(ApplicationLauncher).GetMethod("CheckProgrammaUpgradeIn3s", BindingFlags.NonPublic | BindingFlags.Static);
                check.Invoke(null, null);
                Assert.True(EngineHost.RunUntil(() => panel.activeSelf, 1800));
                Assert.Contains("最新版本：3.0.0.0 Release", upgradeWindow.VersionInfoText.text);
                Assert.Equal("1. 新增在线模板分类\n2. 字体列表按中文支持排序\n3. 修复了退出时偶尔不提示保存的问题\n",
                    upgradeWindow.DetailText.text.Replace("\r\n", "\n"));
                Assert.True(upgradeWindow.Ignore.gameObject.activeSelf);

                upgradeWindow.Ignore.onClick.Invoke();
                Assert.False(panel.activeSelf);
                // The stored entry must match in all four numbers and in the Release mark.
                Assert.Contains(objectDao.Get<VisionEditorVersion>(), v => v == new VisionEditorVersion(3, 0, 0, 0, VersionMark.Release));

                // the next check finds the same version ignored: the window stays closed
                check.Invoke(null, null);
                bool answered = false; // queued after the check's request, so it is answered after it
                DownloadHelper.DownloadJsonAsync("http://files.vendor.example/vision3d/upgrade/latest-editor", json => answered = json != null);
                Assert.True(EngineHost.RunUntil(() => answered, 1800));
                // One more step lets whatever the check's answer scheduled run before the window
                // is looked at.
                EngineHost.Step();
                Assert.False(panel.activeSelf);
            }
        }
    }
}
