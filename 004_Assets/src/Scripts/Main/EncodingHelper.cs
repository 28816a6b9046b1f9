/*
 * Converts strings between GB2312, UTF-8 and any other Encoding through one shared helper,
 * EncodingConvert, which encodes the string into bytes, converts those bytes, and decodes the
 * result again. The other methods only choose the source and target encodings.
 */
using System;
using System.Text;

internal class EncodingHelper
{
    /// <summary>
    /// GB2312转换Utf8
    /// </summary>
    /// <param name="gb2312String"></param>
    /// <returns></returns>
    public static string GB2312ToUtf8(string gb2312String)
    {
        Encoding fromCode, toCode;
        fromCode = Encoding.GetEncoding("gb2312");
        toCode = Encoding.UTF8;
        return EncodingConvert(gb2312String, fromCode, toCode);
    }

    /// <summary>
    /// Utf8转换GB2312
    /// </summary>
    /// <param name="utf8String"></param>
    /// <returns></returns>
    public static string Utf8ToGB2312(string utf8String)
    {
        Encoding fromCode, toCode;
        fromCode = Encoding.UTF8;
        toCode = Encoding.GetEncoding("gb2312");
        return EncodingConvert(utf8String, fromCode, toCode);
    }

    /// <summary>
    /// 任意转换
    /// </summary>
    /// <param name="bString"></param>
    /// <param name="bcode"></param>
    /// <returns></returns>
    public static string ToUtf8(string bString, Encoding bcode)
    {
        Encoding fromCode, toCode;
        fromCode = bcode;
        toCode = Encoding.UTF8;
        return EncodingConvert(bString, fromCode, toCode);
    }

    /// <summary>
    /// 编码转换
    /// </summary>
    /// <param name="fromString"></param>
    /// <param name="fromEncoding"></param>
    /// <param name="toEncoding"></param>
    /// <returns></returns>
    public static string EncodingConvert(string fromString, Encoding fromEncoding, Encoding toEncoding)
    {
        // Characters that the source encoding cannot represent are turned into its replacement
        // character here, before any conversion takes place.
        byte[] fromBytes = fromEncoding.GetBytes(fromString);
        byte[] toBytes = Encoding.Convert(fromEncoding, toEncoding, fromBytes);
        // The result is an ordinary .NET string again, so for characters that both encodings
        // support, such as "中", it equals the input.
        string toString = toEncoding.GetString(toBytes);
        return toString;
    }
}
