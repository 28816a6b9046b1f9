/*
 * Fetches the latest editor version description as JSON from the update server and hands it back
 * through callbacks. An empty response calls onErrorGetVersion. JSON that cannot be parsed still
 * calls onGetNewVersion, but with the running app's version and an empty list of update notes, so
 * the offered version is never newer than the running one.
 */
using UnityEngine;
using Json = LitJson;
using Vision.Module;

public static class VersionInfo
{
    static string root = "http://files.vendor.example/vision3d/upgrade/";
    static VisionEditorVersion version { get { return VisionApp.Version; } }

    public class VersionDetail
    {
        public VisionEditorVersion version;
        public bool forceUpdate;
        public string[] Updates;
        public VersionDetail()
        {
            this.version = new VisionEditorVersion();
            Updates = new string[] { };
        }
    }
    public static void CheckUpgrade(System.Action<VersionDetail> onGetNewVersion, System.Action onErrorGetVersion)
    {
        DownloadHelper.DownloadJsonAsync(root + "latest-editor", (json) =>
        {
            if (string.IsNullOrEmpty(json))
            {
                onErrorGetVersion?.Invoke();
                return;
            }

            var obj = new VersionDetail();

            try
            {
                obj = Json.JsonMapper.ToObject<VersionDetail>(json);
            }
            catch
            {
                obj.version = version;
            }

            onGetNewVersion?.Invoke(obj);
        });
    }
    }
