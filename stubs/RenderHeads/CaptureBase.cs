// Stand-in for RenderHeads AVPro Movie Capture's CaptureBase (old v3/v4 API): each frame while capturing it renders the
// camera into a texture of the asked size and hands the frame to an ffmpeg process that writes the movie file (.mp4).
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureBase : MonoBehaviour
    {
        public enum FrameRate { Ten = 10, Fifteen = 15, TwentyFour = 24, TwentyFive = 25, Thirty = 30, Fifty = 50, Sixty = 60, SeventyFive = 75, Ninety = 90, OneTwenty = 120 }
        public enum Resolution { Original, Custom }

        public FrameRate _frameRate = FrameRate.Thirty;
        public Resolution _renderResolution = Resolution.Original;
        public Vector2 _renderSize = new Vector2(640, 360);
        public bool _isRealTime = true;
        public Camera _camera;
        public string _outputFolderPath = "Captures";
        public string _filenamePrefix = "MovieCapture";

        Process encoder;
        RenderTexture target;
        Texture2D frame;
        byte[] buffer;
        bool capturing;
        float startTime;
        int width, height;

        public string LastFilePath { get; private set; }
        public int FramesTotal { get; private set; }
        public uint NumEncodedFrames { get; private set; }
        public double TotalEncodedSeconds => NumEncodedFrames / (double)(int)_frameRate;
        public float FPS => capturing && Time.realtimeSinceStartup > startTime ? FramesTotal / (Time.realtimeSinceStartup - startTime) : 0f;

        public bool IsCapturing() => capturing;

        public virtual bool PrepareCapture()
        {
            if (_renderResolution == Resolution.Custom) { width = (int)_renderSize.x; height = (int)_renderSize.y; }
            else { width = Screen.width; height = Screen.height; }
            width = Math.Max(2, width & ~1); height = Math.Max(2, height & ~1);
            Directory.CreateDirectory(_outputFolderPath);
            LastFilePath = Path.GetFullPath(Path.Combine(_outputFolderPath, $"{_filenamePrefix}_{width}x{height}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.mp4"));
            target = new RenderTexture(width, height, 24);
            frame = new Texture2D(width, height, TextureFormat.RGBA32, false);
            buffer = new byte[width * height * 4];
            return true;
        }

        public virtual bool StartCapture()
        {
            if (capturing) return true;
            if (target == null) PrepareCapture();
            var info = new ProcessStartInfo("ffmpeg", $"-y -loglevel error -f rawvideo -pix_fmt rgba -s {width}x{height} -r {(int)_frameRate} -i - -vf vflip -pix_fmt yuv420p -f mp4 \"{LastFilePath}\"")
            { UseShellExecute = false, RedirectStandardInput = true, CreateNoWindow = true };
            // Frames are encoded by an ffmpeg process launched from the PATH, unlike AVPro Movie
            // Capture, which encodes through its own native plugin. Process.Start throws when no
            // ffmpeg executable can be found, so StartCapture fails that way instead of returning
            // false.
            encoder = Process.Start(info);
            FramesTotal = 0; NumEncodedFrames = 0;
            startTime = Time.realtimeSinceStartup;
            if (!_isRealTime) Time.captureFramerate = (int)_frameRate;
            capturing = true;
            return true;
        }

        public virtual void StopCapture()
        {
            if (!capturing) return;
            capturing = false;
            if (!_isRealTime) Time.captureFramerate = 0;
            encoder.StandardInput.BaseStream.Close();
            encoder.WaitForExit();
            encoder.Dispose();
            encoder = null;
        }

        void LateUpdate()
        {
            if (!capturing) return;
            // 实时模式按时间补足帧数，非实时模式每帧一帧
            int due = _isRealTime ? Mathf.FloorToInt((Time.realtimeSinceStartup - startTime) * (int)_frameRate) + 1 - (int)NumEncodedFrames : 1;
            if (due <= 0) return;
            var cam = _camera ? _camera : Camera.main;
            if (cam)
            {
                var old = cam.targetTexture;
                cam.targetTexture = target;
                cam.Render();
                cam.targetTexture = old;
            }
            var prev = RenderTexture.active;
            RenderTexture.active = target;
            frame.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            RenderTexture.active = prev;
            var px = frame.GetPixels32();
            for (int i = 0; i < px.Length; i++) { buffer[i * 4] = px[i].r; buffer[i * 4 + 1] = px[i].g; buffer[i * 4 + 2] = px[i].b; buffer[i * 4 + 3] = px[i].a; }
            FramesTotal++;
            for (int i = 0; i < due; i++) { encoder.StandardInput.BaseStream.Write(buffer, 0, buffer.Length); NumEncodedFrames++; }
        }

        protected virtual void OnDestroy() => StopCapture();
    }
}
