/*
 * Parses one stream line of media-probe text with a regex and appends a new VideoStreamInfo to the
 * streams array, rebuilding the array each time. Lines that do not match are ignored.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ffmpeg.Data
{
    public partial class VideoInfoChannelData
    {
        /// <summary>
        /// Groups: 1 is the input number, 2 the stream number, then an optional bracketed id that
        /// is skipped, 3 the parenthesised tag, 4 the stream kind word, and 5 the rest of the line.
        /// </summary>
        static readonly Regex streamLine = new Regex(@"Stream #(\d+):(\d+)(?:\[[^\]]*\])?(?:\(([^)]*)\))?:\s*(\w+):\s*(.*)");

        /// <summary>
        /// 读入 ffmpeg 输出的一行流信息，如 "Stream #0:1(und): Audio: aac (LC), 44100 Hz, stereo, fltp, 128 kb/s"
        /// </summary>
        public void NewStream(string line)
        {
            var m = streamLine.Match(line);
            if (!m.Success)
                return;
            Enum.TryParse(m.Groups[4].Value, out AudioMixTools.lineStreamType type);
            // Any kind other than Video or Audio, such as Subtitle, is stored as Unknow even if
            // the enum parse succeeded.
            if (!m.Groups[4].Value.Equals("Video") && !m.Groups[4].Value.Equals("Audio"))
                type = AudioMixTools.lineStreamType.Unknow;
            var list = new List<VideoStreamInfo>(streams ?? new VideoStreamInfo[0]);
            // For the summary's example line: grand 0, index 1, flag und, and typeInfo "aac (LC),
            // 44100 Hz, stereo, fltp, 128 kb/s".
            list.Add(new VideoStreamInfo
            {
                grand = int.Parse(m.Groups[1].Value),
                index = int.Parse(m.Groups[2].Value),
                flag = m.Groups[3].Value,
                type = (int)type,
                typeInfo = m.Groups[5].Value.Trim(),
                Meta = new VideoStreamMeta(),
            });
            streams = list.ToArray();
        }
    }
}
