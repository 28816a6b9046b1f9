// Stand-in for Managed/MixingAudio.exe, which the video output starts (AudioMixCommand) as
//   MixingAudio.exe --ws="WORKSPACE" --txt="CONFIG" --fwid="TMPDIR" --af="OUTPUT.wav"
// CONFIG holds one source a line (AudioMixer.MixOption): "url=app-storage:/NAME|start_time=S|end_time=E|offset=O|
// duration=D|fade_in=I|fade_out=F|volume=V|speed=X|loop=L;" (NAME in WORKSPACE; L -1: looped up to E). Each source's
// audio from S to E, faded, at its volume and speed, starts O seconds into the mix; Debian's ffmpeg mixes them into OUTPUT.
// Paths are taken as given (the caller's current folder).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MixingAudio
{
    static class Program
    {
        static int Main(string[] args)
        {
            var arg = args.Select(a => Regex.Match(a, "^--(\\w+)=\"?(.*?)\"?$")).Where(m => m.Success).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            var inputs = new List<string>();
            var filters = new List<string>();
            foreach (var line in File.ReadAllText(arg["txt"]).Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Contains("url=")))
            {
                var o = line.Split('|').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "");
                float F(string key) => float.Parse(o[key], CultureInfo.InvariantCulture);
                string file = Path.Combine(arg["ws"], o["url"].Substring(o["url"].IndexOf(":/") + 2));
                float start = F("start_time"), length = F("end_time") - start, fadeOut = F("fade_out");
                int i = inputs.Count;
                inputs.Add((F("loop") != 0 ? "-stream_loop -1 " : "") + $"-i \"{file}\"");
                filters.Add(string.Format(CultureInfo.InvariantCulture, "[{0}:a]atrim=start={1}{2},asetpts=PTS-STARTPTS,atempo={3},volume={4},afade=t=in:d={5}{6},adelay={7}:all=1[a{0}]",
                    i, start, length > 0 ? ":duration=" + length : "", F("speed"), F("volume"), F("fade_in"),
                    fadeOut > 0 && length > fadeOut ? $",afade=t=out:st={(length - fadeOut).ToString(CultureInfo.InvariantCulture)}:d={fadeOut.ToString(CultureInfo.InvariantCulture)}" : "", (int)(F("offset") * 1000)));
                Console.WriteLine($"[MixingAudio] {file} from {start}s, {length}s, at {o["offset"]}s");
            }
            if (inputs.Count == 0)
                return 1;
            string graph = string.Join(";", filters) + ";" + string.Concat(Enumerable.Range(0, inputs.Count).Select(i => $"[a{i}]")) + $"amix=inputs={inputs.Count}:normalize=0[out]";
            var info = new ProcessStartInfo("ffmpeg", $"-y -loglevel error {string.Join(" ", inputs)} -filter_complex \"{graph}\" -map [out] -ac 2 -ar 44100 \"{arg["af"]}\"") { UseShellExecute = false };
            using (var ffmpeg = Process.Start(info))
            {
                ffmpeg.WaitForExit();
                Console.WriteLine($"[MixingAudio] -> {arg["af"]} ({ffmpeg.ExitCode})");
                return ffmpeg.ExitCode;
            }
        }
    }
}
