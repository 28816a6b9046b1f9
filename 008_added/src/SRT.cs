/*
 * Parses an SRT file into paragraphs, each with a start and end time in milliseconds and its text
 * lines. ReadFile scans line by line: a time line opens a paragraph, the lines after it are
 * collected as text, and a blank line closes it. Lines before any time line, such as index
 * numbers, are skipped. ReadFile returns null for an empty or missing path.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// SRT 字幕文件：按段读出序号后的时间行（hh:mm:ss,fff --> hh:mm:ss,fff）和其后的文字行，空行分段。
/// </summary>
public class SRT
{
    public SrtParagraph[] SubTitles { get; set; }

    public class SrtParagraph
    {
        /// <summary>开始时间，毫秒</summary>
        public int StartTime;
        /// <summary>结束时间，毫秒</summary>
        public int EndTime;
        public SrtLines Subtitles;
    }

    /// <summary>
    /// 一段字幕的各行；当作字符串用时各行以换行相连
    /// </summary>
    public class SrtLines
    {
        private readonly string[] lines;
        public SrtLines(string[] lines) { this.lines = lines; }
        public int Length => lines.Length;
        public string this[int index] => lines[index];
        /// <summary>
        /// A null SrtLines converts to null instead of throwing.
        /// </summary>
        public static implicit operator string(SrtLines s) => s == null ? null : string.Join("\n", s.lines);
    }

    /// <summary>
    /// Accepts a comma or a dot before the fraction and any spacing around the arrow. Groups 1-4
    /// are the start time and groups 5-8 the end time.
    /// </summary>
    private static readonly Regex timeLine = new Regex(@"(\d+):(\d+):(\d+)[,.](\d+)\s*-->\s*(\d+):(\d+):(\d+)[,.](\d+)");

    /// <summary>
    /// 读取字幕文件，文件不存在时返回 null
    /// </summary>
    public static SRT ReadFile(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
        var result = new List<SrtParagraph>();
        SrtParagraph current = null;
        List<string> text = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            // Removes a byte-order mark and carriage returns, but only at either end of the line.
            string line = raw.Trim('\uFEFF', '\r');
            Match m = timeLine.Match(line);
            if (m.Success)
            {
                current = new SrtParagraph { StartTime = ToMilliseconds(m, 1), EndTime = ToMilliseconds(m, 5) };
                text = new List<string>();
                continue;
            }
            if (current == null) continue; // 序号行
            if (line.Trim().Length == 0)
            {
                current.Subtitles = new SrtLines(text.ToArray());
                result.Add(current);
                current = null;
                continue;
            }
            text.Add(line);
        }
        // Keeps a final paragraph that has no blank line after it.
        if (current != null)
        {
            current.Subtitles = new SrtLines(text.ToArray());
            result.Add(current);
        }
        return new SRT { SubTitles = result.ToArray() };
    }

    private static int ToMilliseconds(Match m, int g)
    {
        // Example: 01:02:03,5 gives ((1*60+2)*60+3)*1000 + 500 = 3723500. The fraction is padded
        // or cut to three digits, so "5" becomes 500.
        return ((int.Parse(m.Groups[g].Value) * 60 + int.Parse(m.Groups[g + 1].Value)) * 60 + int.Parse(m.Groups[g + 2].Value)) * 1000
            + int.Parse(m.Groups[g + 3].Value.PadRight(3, '0').Substring(0, 3));
    }
}
