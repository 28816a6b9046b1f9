/*
 * Packs a type name and a config string into one string: two hex digits of name length, then the
 * name, then the config. The constructor parses that back, so TypeName "Fade" with config "x"
 * becomes "04Fadex".
 */
using UnityEngine;
public class AnimateClipConstructInfo
{
    public string TypeName;
    public string config;

    public AnimateClipConstructInfo()
    { }

    public AnimateClipConstructInfo(string config)
    {
        var sLen = int.Parse(config.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        TypeName = config.Substring(2, sLen);
        this.config = config.Remove(0,2+ sLen);
    }

    /// <summary>
    /// 命名长度最高255
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        var len = TypeName.Length;
        var secondIt = ($"{(len > 15 ? "" : "0")}{len.ToString("X")}");
        sb.Append(secondIt);
        sb.Append(TypeName);
        sb.Append(config);
        return sb.ToString();
    }
}
