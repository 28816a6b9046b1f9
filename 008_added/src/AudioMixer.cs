/*
 * Records where each unmuted video's sound starts in the recorded output and how long it plays,
 * then copies those sources into Temp and prints one config line per source. MarkBegain keeps a
 * pending entry per video in recording, and MarkEnd moves it into options. Prepare must finish
 * before ToString, because it gives each option its fileName and drops the ones whose source file
 * is missing. Background music from GetPureMixOption already has a fileName, so Prepare keeps it
 * and copies nothing for it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// 视频输出时的混音配置：录制过程中记录每个视频元素的声音在成片中的起止时间，
/// 加上背景音乐，生成 MixingAudio.exe 读取的配置文本（Temp\audiocfg，一行一个音源）。
/// </summary>
public class AudioMixer
{
    public class MixOption
    {
        public string source;       //原始文件，Prepare 时复制到工作区
        public string fileName;     //工作区（Temp）中的文件名
        public float startTime, endTime, offset, duration = -1, fadeIn, fadeOut, volume = 1, speed = 1;
        public int loop;

        /// <summary>
        /// InvariantCulture keeps '.' as the decimal point whatever the locale; times get four
        /// decimals.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "url=app-storage:/{0}|start_time={1:0.0000}|end_time={2:0.0000}|offset={3:0.0000}|duration={4}|fade_in={5}|fade_out={6}|volume={7}|speed={8}|loop={9};",
            fileName, startTime, endTime, offset, duration, fadeIn, fadeOut, volume, speed, loop);
    }

    readonly List<MixOption> options = new List<MixOption>();
    readonly Dictionary<MonoVisionVideo, MixOption> recording = new Dictionary<MonoVisionVideo, MixOption>();

    public int Count => options.Count;

    public void Add(MixOption option) => options.Add(option);

    /// <summary>视频开始播放：记下它在成片中的位置</summary>
    public void MarkBegain(MonoVisionVideo video)
    {
        // A muted video gets no pending entry, so its later MarkEnd returns at once.
        if (!video || video.Video.MuteAudio)
            return;
        recording[video] = new MixOption { source = video.Player.url, offset = VideoOutputConfig.GetCurrentRecorderTime(), volume = Mathf.Clamp01(video.Video.volume) };
    }

    /// <summary>视频播放结束：得到播放的长度，加入混音</summary>
    public void MarkEnd(MonoVisionVideo video)
    {
        if (!video || !recording.TryGetValue(video, out var option))
            return;
        recording.Remove(video);
        // endTime holds the played length: begun at 3.0 s and ended at 8.5 s gives offset 3.0 and
        // endTime 5.5.
        option.endTime = VideoOutputConfig.GetCurrentRecorderTime() - option.offset;
        options.Add(option);
    }

    /// <summary>把记录的音源复制到工作区 Temp</summary>
    public IEnumerator Prepare()
    {
        Directory.CreateDirectory("Temp");
        var copying = Task.Run(() =>
        {
            foreach (var o in options)
            {
                // Options that already have a fileName are not copied again; a missing source
                // leaves fileName null, and the entry is removed below.
                if (o.fileName != null || !File.Exists(o.source))
                    continue;
                o.fileName = $"{UidGenerator.GetRamString(16)}.tmp";
                File.Copy(o.source, Path.Combine("Temp", o.fileName), true);
            }
            options.RemoveAll(o => o.fileName == null);
        });
        // Yields once per frame until the copy task completes; an exception in the task ends the
        // wait without being rethrown here.
        while (!copying.IsCompleted)
            yield return null;
    }

    /// <summary>背景音乐：从成片开头开始，长度为成片长度</summary>
    public static MixOption GetPureMixOption(VisionBackgroundMusic bgm, string tmpFileName, float length)
    {
        return new MixOption { fileName = tmpFileName, endTime = length, fadeIn = 1, fadeOut = 1, volume = Mathf.Clamp01(bgm.Volume), loop = bgm.LoopPlay ? -1 : 0 };
    }

    public override string ToString() => string.Join("\n", options);
}
