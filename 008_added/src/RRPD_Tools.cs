using System.IO;

/// <summary>
/// 本地资源文件的工具
/// </summary>
public static class RRPD_Tools
{
    /// <summary>
    /// 文件内容的 SHA-1（十六进制大写）
    /// </summary>
    public static string GetSHA_1(FileInfo file)
    {
        return Vision.Tools.Security.sha_1.Get_SHA1(File.ReadAllBytes(file.FullName));
    }
}
