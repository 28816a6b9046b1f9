/*
 * Generates identifiers. GetId and GetShortId use new GUIDs as 32 lowercase hex digits; the short
 * form keeps the first 12. GetRamString draws characters from one shared Random.
 */
using System;
using System.Text;

/// <summary>
/// 唯一标识与随机字符串的生成
/// </summary>
public static class UidGenerator
{
    const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
    static readonly Random random = new Random();

    /// <summary>
    /// 带类型前缀的唯一标识，如 "text_3f2c..."
    /// </summary>
    public static string GetId(string prefix) => prefix + Guid.NewGuid().ToString("N");

    /// <summary>
    /// 12位的短唯一标识
    /// </summary>
    public static string GetShortId() => Guid.NewGuid().ToString("N").Substring(0, 12);

    /// <summary>
    /// 指定长度的随机字符串（小写字母与数字，可用于文件名）
    /// </summary>
    public static string GetRamString(int length)
    {
        var sb = new StringBuilder(length);
        // System.Random is not thread-safe, so the shared instance is locked while the whole
        // string is built.
        lock (random)
        {
            for (int i = 0; i < length; i++)
                sb.Append(chars[random.Next(chars.Length)]);
        }
        return sb.ToString();
    }
}
