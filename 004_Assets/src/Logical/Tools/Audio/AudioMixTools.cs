/*
 * Runs ffmpeg and a mixing executable as child processes and turns ffmpeg's probe output into
 * media descriptions. GetMediaInfo captures the stderr text of "ffmpeg -i file".
 * GetSimpleVideoInfo keeps the lines starting with "Stream", parses each into a lineStreamDesc and
 * reads size, frame rate and audio format from them. GetVideoInfo walks every line after "Input
 * #0" and feeds indentation-tagged lineParm objects to VideoInfo. StartMixingAudio is a coroutine
 * that launches the mixer and waits frame by frame until it exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ffmpeg.Data;
using UnityEngine;
namespace ffmpeg
{
    public class AudioMixTools
    {
        /// <summary>
        /// Both paths are relative, so FileInfo.FullName resolves them against the current working
        /// directory each time a tool is started.
        /// </summary>
        private static string audiotools = "Managed/MixingAudio.exe";

        private static string videotools = "Managed/ffmpeg.exe";

        public static void PrintMediaInfo(string mediaName)
        {
            UnityEngine.Debug.Log(GetMediaInfo(mediaName));
        }

        /// <summary>
        /// Returns null when the file is missing, when the probe output is empty or when no stream
        /// line parses as Video. If several video or audio streams are listed, each overwrites the
        /// previous one, so the last of each kind wins.
        /// </summary>
        public static videoInfoSimple GetSimpleVideoInfo(string videoName)
        {
            if (!File.Exists(videoName)) return null;
            var outinfo = GetMediaInfo(videoName);
            if (string.IsNullOrEmpty(outinfo)) return null;
            // Splitting on Environment.NewLine matches the line breaks that AppendLine writes in
            // GetMediaInfo.
            string[] info = Regex.Split(outinfo, Environment.NewLine);

            List<string> lines = new List<string>();
            for (int i = 0; i < info.Length; i++)
            {
                var line = info[i];
                line = line.Trim();

                if (line.StartsWith("Stream"))
                {
                    lines.Add(line);
                }
            }
            lineStreamDesc[] descs = new lineStreamDesc[lines.Count];
            for (int i = 0; i < descs.Length; i++)
            {
                descs[i] = new lineStreamDesc(lines[i]);
            }

            var ret = new videoInfoSimple();

            bool hasVideo = false;
            for (int i = 0; i < descs.Length; i++)
            {
                var desc = descs[i];
                switch (desc.Type)
                {
                    case lineStreamType.Unknow:
                        break;
                    case lineStreamType.Video:

                        hasVideo = true;
                        var parm = desc.GetVideoInfo();
                        ret.width = parm.width;
                        ret.height = parm.height;
                        ret.FPS = parm.fps;
                        break;
                    case lineStreamType.Audio:
                        ret.hasAudio = true;
                        var Aparm = desc.GetAudioInfo();
                        ret.SamplePerSec = Aparm.SamplePerSec;
                        ret.AudioChannel = Aparm.Channel;

                        break;
                    default:
                        break;
                }
            }
            if (!hasVideo) return null;
            return ret;
        }

        [Obsolete("not yet")]
        public static VideoInfo GetVideoInfo(string videoName)
        {
            // The path is made absolute first. Lines before the first one starting with "Input #0"
            // are skipped, and that line is stored as descriptions; null is returned if there is
            // no such line.
            videoName = new FileInfo(videoName).FullName;
            if (!File.Exists(videoName)) return null;
            string[] info = Regex.Split(GetMediaInfo(videoName), Environment.NewLine);
            int StartAt = -1;
            for (int i = 0; i < info.Length; i++)
            {
                string line = info[i];
                if (!string.IsNullOrEmpty(line))
                {
                    if (line.StartsWith("Input #0"))
                    {
                        StartAt = i;
                        break;
                    }
                }
            }

            if (StartAt < 0)
            {
                return null;
            }
            VideoInfo r = new VideoInfo();
            r.descriptions = info[StartAt];
            var att = ":";
            for (int i = StartAt + 1; i < info.Length; ++i)
            {
                string line = info[i];
                string keyWord = null;
                if (!string.IsNullOrEmpty(line))
                {
                    lineParm the = new lineParm();
                    the.fullline = line;
                    // spaceCount becomes the index of the first non-space character, e.g. 4 for "
                    // major_brand", which is level 1; a line made only of spaces keeps 0.
                    for (int k = 0; k < line.Length; ++k)
                    {
                        if (line[k] != ' ')
                        {
                            the.spaceCount = k;
                            break;
                        }
                    }

                    // The key is the trimmed text before the first colon; a line with no colon, or
                    // with nothing before it, uses the whole line as its key.
                    if (line.Contains(att))
                    {
                        var av = line.IndexOf(':');
                        keyWord = line.Substring(0, av).Trim();
                        the.key = keyWord;
                    }
                    if (string.IsNullOrEmpty(the.key))
                    {
                        the.key = line;
                    }
                    r.Next(the);
                }
            }

            return r;
        }
        /// <summary>
        /// Splits a stream line at ": " and ", " but ignores separators inside an unclosed
        /// parenthesis. Text after the last separator is never added, so a line ending in "25 fps,
        /// 25 tbr" yields "25 fps" as its final piece.
        /// </summary>
        private static string[] HandleString(string arg)
        {
            List<string> lines = new List<string>();
            int length = arg.Length;
            int seperateIndex = 0;
            for (int i = 0; i < length; i++)
            {
                if (CanSeperate(arg, i, seperateIndex, length))
                {
                    lines.Add(arg.Substring(seperateIndex, i - seperateIndex));
                    seperateIndex = i + 1;
                }
            }
            return lines.ToArray();
        }
        /// <summary>
        /// A separator is a ':' or ',' followed by a space. It does not split if the segment since
        /// the previous split has a '(' after its last ')'; for example, in " yuv420p(tv, bt709)"
        /// the comma is inside the bracket.
        /// </summary>
        static bool CanSeperate(string arg, int i, int lastIndex, int length)
        {
            if (i + 1 >= length) return false;
            if (arg[i + 1] == ' ')
                if (arg[i] == ':' ||
                    arg[i] == ',')
                {
                    var seg = arg.Substring(lastIndex, i - lastIndex);
                    int a = seg.LastIndexOf('(');
                    int b = seg.LastIndexOf(')');
                    if (a > b)
                    {
                        return false;
                    }
                    return true;
                }

            return false;
        }
        public enum lineStreamType { Video, Audio, Unknow }
        public class lineStreamDesc
        {
            public int channel;
            public int index;
            public string tag;
            public lineStreamType Type;
            /// <summary>
            /// Example: "Stream #0:1: Audio: aac, 44100 Hz, stereo" splits on ':' into "Stream #0",
            /// "1", " Audio" and the rest, giving channel 0, index 1 and Type Audio. A suffix on
            /// the index such as "1(und)" is cut at the bracket before parsing, and a third part
            /// that names no lineStreamType member gives Unknow.
            /// </summary>
            public lineStreamDesc(string source)
            {
                var strs = source.Split(':');
                int s = strs[0].IndexOf("#");
                var cs = strs[0].Substring(s + 1, strs[0].Length - s - 1);
                channel = int.Parse(cs.Trim());
                s = strs[1].IndexOfAny(new[] { '[', '(' });
                index = int.Parse(s < 0 ? strs[1].Trim() : strs[1].Substring(0, s));
                if (!Enum.TryParse<lineStreamType>(strs[2].Trim(), out Type))
                {
                    Type = lineStreamType.Unknow;
                }
                // origin keeps the whole line so GetAudioInfo and GetVideoInfo can parse it again
                // when asked.
                origin = source;
            }
            public string origin;
            public lineStreamDescAudioParm GetAudioInfo()
            {
                return new lineStreamDescAudioParm(origin);
            }

            public lineStreamDescVideoParm GetVideoInfo()
            {
                return new lineStreamDescVideoParm(origin);
            }

        }

        public class lineStreamDescAudioParm
        {
            public int SamplePerSec { get; set; }
            public int Channel { get; set; }
            /// <summary>
            /// Channel is 1 for "mono", 2 for "stereo" and stays 0 otherwise. The rate is the
            /// number between the last comma before "Hz" and "Hz" itself: in "aac, 44100 Hz,
            /// stereo" that is 44100.
            /// </summary>
            public lineStreamDescAudioParm(string parm)
            {

                if (parm.Contains("mono"))
                {
                    Channel = 1;
                }
                else if (parm.Contains("stereo"))
                {
                    Channel = 2;
                }

                int s = parm.IndexOf("Hz");
                var cs = parm.Substring(0, s);
                cs = cs.Trim();
                s = cs.LastIndexOf(",");
                cs = cs.Substring(s + 1, cs.Length - 1 - s);
                cs = cs.Trim();
                SamplePerSec = int.Parse(cs.Trim());
            }
        }
        public class lineStreamDescVideoParm
        {
            public int width { get; set; }
            public int height { get; set; }
            public float fps { get; set; }
            /// <summary>
            /// Counting HandleString pieces from 0, piece 4 holds the size and piece 6 the frame
            /// rate. For "Stream #0:0: Video: h264 (High), yuv420p(tv, bt709), 1280x720, 1500 kb/s,
            /// 25 fps, 25 tbr" the pieces are the stream id, " Video", codec, pixel format, "
            /// 1280x720", bitrate and " 25 fps", which gives 1280, 720 and 25.
            /// </summary>
            public lineStreamDescVideoParm(string parm)
            {
                try
                {
                    var arges = HandleString(parm);

                    var str = arges[4].Trim().Split(' ')[0].Split('x');
                    width = int.Parse(str[0]);
                    height = int.Parse(str[1]);

                    str = arges[6].Trim().Split(' ');
                    fps = float.Parse(str[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    UnityEngine.Debug.Log(parm);
                }
                catch (Exception e)
                {
                    // Any parse failure is logged together with the source line and leaves width,
                    // height and fps at 0.
                    UnityEngine.Debug.LogError(parm);
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }
        }
        public class lineParm
        {
            public int spaceCount { get; set; }
            /// <summary>
            /// Every three leading spaces count as one level, rounding down: 2 spaces give 0, 4
            /// give 1 and 6 give 2.
            /// </summary>
            public int level
            {
                get
                {
                    return spaceCount / 3;
                }
            }

            public string key { get; set; }
            public string fullline { get; set; }
        }

        /// <summary>
        /// A missing file returns a message string instead of probe output. Otherwise ffmpeg runs
        /// with only "-i" and the quoted absolute path, and its stderr, where ffmpeg writes the
        /// input description, is collected.
        /// </summary>
        public static string GetMediaInfo(string mediaName)
        {
            FileInfo fi = new FileInfo(mediaName);
            if (!fi.Exists)
            {
                return "File Not Exist." + mediaName;
            }
            mediaName = fi.FullName;



            ProcessStartInfo startInfo = new ProcessStartInfo();
            string keyword = startInfo.FileName = new FileInfo(videotools).FullName;
            startInfo.Arguments = string.Format("-i \"{0}\"", mediaName);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            Process process = Process.Start(startInfo);
            StringBuilder finalOutput = new StringBuilder();


            // Lines are read while the process runs, with empty ones dropped. After exit, a marker
            // line, a blank line and any remaining stderr text are appended.
            while (!process.HasExited)
            {
                string line = process.StandardError.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    finalOutput.AppendLine(line);
                }
            }
            finalOutput.AppendLine("-------------------------------exit---------------------------");
            finalOutput.AppendLine();

            string errorOutput = process.StandardError.ReadToEnd();
            finalOutput.Append(errorOutput);
            return finalOutput.ToString();
        }


        /// <summary>
        /// Must be run as a Unity coroutine. It sleeps the calling thread for 20 ms, starts the
        /// mixer with cmd.ToString() as its arguments, then yields once per frame until the process
        /// exits.
        /// </summary>
        public static IEnumerator StartMixingAudio(AudioMixCommand cmd)
        {
            Thread.Sleep(20);

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = new FileInfo(audiotools).FullName;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.Arguments = cmd.ToString();
            Process mixp = Process.Start(startInfo);

            // Both redirected streams are drained on thread-pool threads so the mixer cannot stall
            // on a full pipe; stderr lines go to the error log and stdout lines to the normal log.
            Task.Run(() =>
            {

                while (!mixp.HasExited)
                {

                    UnityEngine.Debug.LogError(mixp.StandardError.ReadLine());

                }

            });

            Task.Run(() =>
            {

                while (!mixp.HasExited)
                {
                    UnityEngine.Debug.Log(mixp.StandardOutput.ReadLine());

                }
            });

            while (!mixp.HasExited)
            {
                yield return new WaitForEndOfFrame();
            }

            UnityEngine.Debug.Log("finished mix audio");
        }
    }

}
