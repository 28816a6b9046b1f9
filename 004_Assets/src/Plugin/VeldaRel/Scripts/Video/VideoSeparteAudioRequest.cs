/*
 * Extracts a video's audio track into an MP3 temp file by running ffmpeg on a background thread.
 * HandleRequest starts the worker and returns the async operation, and isDone reads that
 * operation's flag. The worker writes isError, Error and AudioLocation as plain fields before
 * marking the operation done, so read them only after isDone is true. Each failure check goes
 * through OnError, which records the reason and then completes the operation like a success.
 */
using System.Threading;
using UnityEngine;
using System.IO;
using System;
using System.Diagnostics;

namespace Vision.Video
{
    public class VideoSeparateAudioRequest
    {
        public bool isError;
        public string Error;
        public string AudioLocation;
        public bool isDone
        {
            get
            {
                return m_VAO.isDone;
            }
        }

        private string videoFile;
        private VideoSeparateAudioRequestAsyncOperation m_VAO;

        public VideoSeparateAudioRequest(string videofile)
        {
            this.videoFile = videofile;
            m_VAO = new VideoSeparateAudioRequestAsyncOperation();
        }

        /// <summary>
        /// Each call starts a new worker thread and returns the same operation object.
        /// </summary>
        public VideoSeparateAudioRequestAsyncOperation HandleRequest()
        {
            startProcessing();
            return m_VAO;
        }

        private void startProcessing()
        {
            Thread th = new Thread(handleEntry)
            {
                IsBackground = true,
                Name = "_HANDLE_VIDEO_DECOMPRESS_AUDIO_CHANNEL"
            };
            th.Start();
        }

        private void handleEntry()
        {
            if (!File.Exists(this.videoFile))
            {
                OnError("File NOT exist");
                return;
            }

            // ffmpeg is looked up relative to the process's current working directory, not
            // relative to the video.
            string ffmpegLoc = Environment.CurrentDirectory + "/Managed/ffmpeg.exe";
            // GetTempFileName creates an empty file ending in .tmp, so "-f mp3" sets the output
            // format explicitly and "-y" lets ffmpeg overwrite that existing file.
            AudioLocation = Path.GetTempFileName();
            string args = "-i \"" + this.videoFile + "\" -f mp3 \"" + AudioLocation + "\" -y";

            ProcessStartInfo psi = new ProcessStartInfo(ffmpegLoc)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                Arguments = args
            };

            Process p;
            try
            {
                p = Process.Start(psi);
            }
            catch (Exception e)
            {
                OnError(e.Message);
                return;
            }
            // Polls every 100 ms until ffmpeg exits; this blocks only the background worker
            // thread.
            while(p.HasExited == false)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Any nonzero exit code counts as failure, even though ffmpeg has already exited.
            if (p.ExitCode != 0)
            {
                OnError("ffmpeg exited with code " + p.ExitCode);
                return;
            }
            Done();
        }

        /// <summary>
        /// The error fields are set before Done so that completed handlers and isDone pollers see
        /// them.
        /// </summary>
        private void OnError(string reason)
        {
            isError = true;
            this.Error = reason;
            Done();
        }

        private void Done()
        {
            this.m_VAO.Done();
        }
    }
}
