/*
 * Captures thumbnails from a separate camera. The VirtualTransform overload creates that shared
 * static camera on first use and queues a job through CoroutineHelper. The job places the camera
 * and renders it into a temporary RenderTexture, reads the pixels into a Texture2D, and hands a
 * PNG-reloaded copy to the callback. Update keeps the thumbnail camera's clear flags, field of
 * view, near plane, projection and skybox material in step with Camera.main. Every request counts
 * toward MaxTempTextureCount. Once the count is reached, a coroutine waits until no key is held,
 * then calls ApplicationLauncher.CLC and resets the counter.
 */
#region namespace CalraRio.Unity
using CalraRio.Unity;
#endregion

#region namespace System.Collections
using System.Collections;
#endregion

#region namespace System.Runtime.InteropServices
#endregion

#region namespace VisualControllers
namespace UnityEngine
{
    /// <summary>
    /// Mainly used for method CaptureScreen
    /// </summary>
    public class CameraScreenShoter : MonoBehaviour
    {

        #region Properties 
        /// <summary>
        /// Static, so it is shared across instances and survives instance replacement. It is
        /// created lazily by CheckCamera.
        /// </summary>
        static Camera thumbnailCamera;
        #endregion
        #region Private Variables

        int time=0;
        /// <summary>
        /// Read from the editor config when the component is constructed. A value of 0 is replaced
        /// with 300 on first read through MaxTempTextureCount, and 300 is written back to the
        /// config.
        /// </summary>
        int _maxTempTextureCount = VisionHelper.EditorConfig["MaxTempTextureCount"].ToInt();
        bool RunWaiter;
        #endregion

        #region Mono Methods 单例模式

        public static CameraScreenShoter I { get; private set; }
        private void Awake()
        {
            NewSceneInit();
        }
        private void NewSceneInit()
        {
            // The first instance to wake becomes I, and later instances do not replace it.
            if (!I) I = this;
        }

        private void Start()
        {
        }

        private void Update()
        {
            // The copy runs only while both the thumbnail camera and Camera.main exist. A Skybox
            // is added to the thumbnail camera the first time the main camera has one.
            if (thumbnailCamera)
            {
                var cinfo = Camera.main;
                if (cinfo)
                {
                    thumbnailCamera.clearFlags = cinfo.clearFlags;
                    thumbnailCamera.fieldOfView = cinfo.fieldOfView;
                    thumbnailCamera.nearClipPlane = cinfo.nearClipPlane;
                    thumbnailCamera.orthographic = cinfo.orthographic;

                    var skybox = cinfo.GetComponent<Skybox>();
                    if (skybox)
                    {
                        var skybox2 = thumbnailCamera.GetComponent<Skybox>();
                        if (!skybox2) skybox2 = thumbnailCamera.gameObject.AddComponent<Skybox>();
                        skybox2.material = skybox.material;
                    }
                }
            }
        }

        public int MaxTempTextureCount
        {
            get
            {
                if (_maxTempTextureCount == 0)
                {
                    _maxTempTextureCount = 300;
                    VisionHelper.EditorConfig["MaxTempTextureCount"].Set(300);
                }
                return _maxTempTextureCount;
            }
        }

        #endregion
        #region Capture Screen
        /// <summary>
        /// 入口函数(保证被调函数在unity主线程中运行)
        /// </summary>
        /// <param name="trans">截取位置+旋转角度</param>
        /// <param name="size">截取的尺寸</param>
        /// <param name="onCaptured">截取完成后的回调函数</param>
        public void CaptureScreen(VirtualTransform trans, Vector2Int size, System.Action<Texture2D> onCaptured)
        {
            // A null transform returns immediately, and the callback is never invoked.
            if (trans == null) return;

            CheckCamera();

            CoroutineHelper.PushJob(() =>
            {
                if (!thumbnailCamera)
                {
                    Debug.LogWarning("Thumb Cam Not found.could not capture screen. Return ");
                    return;
                }
                thumbnailCamera.transform.position = trans.Position;
                thumbnailCamera.transform.rotation = trans.Rotation;

                CaptureScreen(thumbnailCamera, size, onCaptured);
            }
            );
            // The counter increases when a request is made, not when its capture finishes.
            time++;
            if (time >= MaxTempTextureCount)
            {
                // RunWaiter allows only one waiting coroutine at a time. Requests made during the
                // wait keep incrementing time.
                if (RunWaiter) return;
                RunWaiter = true;
                CoroutineHelper.PushCoroutine(WaitFreeAndCLC());
            }
        }

        IEnumerator WaitFreeAndCLC()
        {
            // Polls every 0.128 s while any key is held, so CLC is never run during input.
            while (UserInputUtility.Anykey)
            {
                yield return new WaitForSeconds(0.128f);
            }
            time = 0;
            ApplicationLauncher.CLC();
            RunWaiter = false;
        }

        private void CheckCamera()
        {
            if (!thumbnailCamera)
            {
                thumbnailCamera = new GameObject("[screen shoot camera]").AddComponent<Camera>();
                // Targets display index 2 rather than the main display 0. The culling mask admits
                // only layers 0, 1, 2, 4, 5 and 8, so anything on other layers is left out of
                // thumbnails.
                thumbnailCamera.targetDisplay = 2;
                // 限定捕获画面内容
                thumbnailCamera.cullingMask = 1 << 8 | 1 << 5 | 1 << 4 | 1 << 2 | 1 << 1 | 1 << 0;
            }
        }

        public void CaptureScreen(Camera cam, Vector2Int size, System.Action<Texture2D> onCaptured)
        {
            // Unpacks the size into width and height for the overload below.
            CaptureScreen(cam, size.x, size.y, onCaptured);
        }

        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="cam">从哪个摄像机拍摄 会以方法的形式应用至运行时一层级</param>
        /// <param name="width">宽度 为 相对宽度</param>
        /// <param name="height">高度 为 相对高度</param>
        /// <param name="OnCaptured">截取完成后的回调方法</param>
        public void CaptureScreen(Camera cam, int width, int height, System.Action<Texture2D> OnCaptured)
        {
            // The temporary texture has a 24-bit depth buffer.
            var tempRenderTexture = new RenderTexture(width, height, 24);
            cam.targetTexture = tempRenderTexture;

            cam.Render();
            // ReadPixels copies from the active RenderTexture, so it must be made active after
            // rendering and before the read.
            RenderTexture.active = tempRenderTexture;

            //使用Texture2D读取像素
            Texture2D temp = new Texture2D(width, height, TextureFormat.RGB24, false);
            temp.ReadPixels(new Rect(0, 0, width, height), 0, 0);

            // 恢复数据
            RenderTexture.active = null;
            // Clearing both leaves the camera and the active render target as they were before the
            // capture.
            cam.targetTexture = null;


            // The callback receives a separate texture decoded from a PNG of temp. LoadImage sizes
            // that texture to the PNG's dimensions.
            Texture2D image = new Texture2D(temp.width, temp.height);
            byte[] bytes = temp.EncodeToPNG();
            image.LoadImage(bytes);

            OnCaptured?.Invoke(image);
        }
        #endregion
    }
}
#endregion
