/*
 * Reads and writes one INI file through IniParser, reloading the whole file on every call, so
 * nothing is cached between calls. Read returns an empty string for a missing file, section or
 * key. Write loads the file, sets the value and rewrites the file as UTF-8 without a BOM.
 */
using System;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

/// <summary>
/// INI 配置文件（如 global.ini）：按节读写键值，写入即存回文件；文件或键不存在时读出空串
/// </summary>
public class IniFile
{
    readonly string path;

    public IniFile(string fileName)
    {
        path = fileName;
    }

    IniData Load() => File.Exists(path) ? new FileIniDataParser().ReadFile(path, Encoding.UTF8) : new IniData();

    public string Read(string key, string section)
    {
        var data = Load();
        return data.Sections.ContainsSection(section) ? data[section][key] ?? string.Empty : string.Empty;
    }

    /// <summary>
    /// 读出键值，经 converter 换成 obj；键不存在时 obj 不变
    /// </summary>
    public void Read<T>(string key, ref T obj, Func<string, T> converter, string section)
    {
        var value = Read(key, section);
        // An empty stored value counts as missing, so obj keeps its current value.
        if (!string.IsNullOrEmpty(value))
            obj = converter(value);
    }

    public void Write(string key, object value, string section)
    {
        var data = Load();
        if (!data.Sections.ContainsSection(section))
            data.Sections.AddSection(section);
        data[section][key] = value?.ToString() ?? string.Empty;
        new FileIniDataParser().WriteFile(path, data, new UTF8Encoding(false));
    }
}
