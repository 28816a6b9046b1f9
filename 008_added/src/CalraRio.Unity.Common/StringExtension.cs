/*
 * Finds the first start marker and the next end marker after it: "a[b]c".Between("[", "]") gives
 * "b", and a missing marker gives an empty string.
 */
namespace CalraRio.Unity.Common
{
    public static class StringExtension
    {
        /// <summary>取 start 与其后第一个 end 之间的文字，找不到时为空</summary>
        public static string Between(this string s, string start, string end)
        {
            int a = s.IndexOf(start);
            if (a < 0)
                return string.Empty;
            a += start.Length;
            int b = s.IndexOf(end, a);
            return b < 0 ? string.Empty : s.Substring(a, b - a);
        }
    }
}
