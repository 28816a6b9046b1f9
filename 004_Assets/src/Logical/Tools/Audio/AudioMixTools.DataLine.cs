/*
 * Holds the data types filled from ffmpeg's probe text. videoInfoSimple is the compact result:
 * width, height, frame rate and an optional audio format. VideoInfo builds up header metadata,
 * duration and stream lines one line at a time through its two Next overloads, creating
 * VideoInfoMetaData and VideoInfoChannelData when the matching keywords arrive.
 */
using System;
using System.Text;

namespace ffmpeg.Data
{
    public class ParmPart
    {
        public string Head { get; set; }
        public ParmPart Value { get; set; }
        public bool isArray { get; set; }
    }
    public class videoInfoSimple
    {
        public int width { get; set; }
        public int height { get; set; }
        public float FPS { get; set; }

        public bool hasAudio { get; set; }
        public override string ToString()
        {
            var builder = new StringBuilder();
            // Example: 1280, 720 and 25 with 44100 Hz stereo audio gives "(1280x720@25),44100 HZ 2
            // channels"; without audio only the parenthesised part is returned.
            builder.AppendFormat("({0}x{1}@{2})", width, height, FPS);
            if (hasAudio)
            {
                builder.AppendFormat(",{0} HZ {1} channels", SamplePerSec,AudioChannel);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Set from inside the assembly; GetSimpleVideoInfo copies them from the last audio stream
        /// line it finds.
        /// </summary>
        public int AudioChannel { get;  internal set; }
        public int SamplePerSec { get;  internal set; }
    }

    public class VideoInfo
    {
        public string descriptions { get; set; }
        public VideoInfoMetaData Meta { get; set; }


        public VideoInfoChannelData Channel { get; set; }
        /// <summary>
        /// Dispatches on indentation level, which is the leading space count divided by three.
        /// Level 0 lines are only logged as warnings, level 1 is matched by key, level 2 goes to
        /// HandleAsLevel2 and deeper lines are ignored; true is returned for every line.
        /// </summary>
        internal bool Next(AudioMixTools.lineParm p)
        {
            switch (p.level)
            {
                case 0:
                    UnityEngine.Debug.LogWarning(p.fullline);
                    break;
                case 1:
                    HandleAsLevel1(p);
                    break;
                case 2:
                    HandleAsLevel2(p);
                    break;
                default:
                    break;
            }
            return true;
        }
        private void HandleAsLevel2(AudioMixTools.lineParm p)
        {

        }
        /// <summary>
        /// "Metadata" replaces Meta with an empty instance, and "Duration" starts a new Channel
        /// whose DurationInfo keeps the whole raw line; other keys change nothing.
        /// </summary>
        private void HandleAsLevel1(AudioMixTools.lineParm p)
        {
            switch (p.key)
            {
                case "Metadata":
                    Meta = new VideoInfoMetaData();
                    return;
                case "Duration":
                    Channel = new VideoInfoChannelData();
                    Channel.Duration = new DurationInfo(p.fullline);

                    return;
                default:
                    break;
            }
        }
        string lastKw = string.Empty;
        /// <summary>
        /// Works in two phases split by Channel: until a "Duration" keyword creates Channel, header
        /// keys fill Meta, and afterwards only lines starting with "Stream" or "Metadata" are acted
        /// on. The value is the trimmed text after the first colon, so "minor_version: 512" gives
        /// 512.
        /// </summary>
        public void Next(string keyword, string fullLine)
        {
            if (string.IsNullOrEmpty(keyword)) return;
            int a = fullLine.IndexOf(':');
            var info = a < 0 ? string.Empty : fullLine.Substring(a + 1).Trim();

            if (Channel == null)
            {
                // Meta is created here, so a "Metadata" line has to come before major_brand,
                // minor_version and compatible_brands for their values to have an object to go
                // into.
                if (keyword == "Metadata")
                {
                    Meta = new VideoInfoMetaData();
                    return;
                }
                switch (keyword)
                {
                    case "major_brand":
                        Meta.major_brand = info.ToString();
                        return;
                    case "minor_version":
                        Meta.minor_version = int.Parse(info.ToString());
                        return;
                    case "compatible_brands":
                        Meta.compatibale_brands = info.ToString(); return;
                    case "Duration":
                        Channel = new VideoInfoChannelData();
                        Channel.Duration = new DurationInfo(info.ToString());
                        return;
                }
            }
            else
            {
                // Each stream line is handed to Channel.NewStream and recorded in lastKw; a later
                // "Metadata" line only updates lastKw.
                string line = fullLine.Trim();
                if (line.StartsWith("Stream"))
                {
                    Channel.NewStream(line);
                    lastKw = "Stream";
                }
                if (line.StartsWith("Metadata"))
                {
                    lastKw = "Metadata";
                }
            }
        }
    }
    public class VideoInfoMetaData
    {
        public string major_brand { get; set; }
        public int minor_version { get; set; }
        public string compatibale_brands { get; set; }
        public string encoder { get; set; }

        public VideoInfoMetaData()
        {

        }
    }

    public class DurationInfo
    {
        private string v;
        public DurationInfo(string v)
        {
            this.v = v;
        }
        public float Duration { get; set; }
        public float start { get; set; }
        public float bitrate { get; set; }
    }

    public partial class VideoInfoChannelData
    {
        public DurationInfo Duration { get; set; }
        public VideoStreamInfo[] streams { get; set; }
    }
    public class VideoStreamInfo
    {
        public int grand { get; set; }
        public int index { get; set; }
        public string flag { get; set; }

        public int type { get; set; }
        public string typeInfo { get; set; }
        public VideoStreamMeta Meta { get; set; }
    }
    public class VideoStreamMeta
    {
        public string handler_name { get; set; }
    }
}
