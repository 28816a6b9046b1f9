/*
 * Captures a 1920×1080 image from this object's transform when the hot key (F12 by default) is
 * pressed. It then asks the user for a PNG path, writes the file and opens it in Explorer.
 */
using SerializeField = UnityEngine.SerializeField;
using UnityEngine;
using System.Threading.Tasks;
using CalraRio.Unity;

public class EditorMainCameraScreenShot : MonoBehaviour
{
    [SerializeField] KeyCode hotKey = KeyCode.F12;

    void Start()
    {

    }

    void Update()
    {
        if (this.ScreenShot())
        {
            this.TakeAnShoot();
        }
    }

    private void TakeAnShoot()
    {
        CameraScreenShoter.I.CaptureScreen(VirtualTransform.FromTransform(transform), size, t =>
        {
            // Encoding happens in the capture callback, so only the file write and the Explorer
            // call run on the thread pool.
            var bytes = t.EncodeToPNG();
            FileBrowser.SaveFileAsync("截图文件|*.png", (b, s) => {
                if (b)
                {
                    Task.Run(() =>
                    {
                        System.IO.File.WriteAllBytes(s, bytes);
                        CalraRio.Windows.OpenInExplorer(s);
                    });
                }
            });
        });
    }

    Vector2Int size = new Vector2Int(1920, 1080);

    bool ScreenShot()
    {
        return UserInputUtility.GetDown(hotKey);
    }
}
