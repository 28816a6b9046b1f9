/*
 * Named text entries held in a dictionary. Adding an existing name overwrites its entry, and
 * ToString serializes all entries as one JSON object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 以名称索引的文本集合（如资源名到其Base64数据），整体可写成一段文本
/// </summary>
public class StringFile
{
    readonly Dictionary<string, string> items = new Dictionary<string, string>();

    public bool Contains(string name) => items.ContainsKey(name);

    /// <summary>
    /// 加入一项文本
    /// </summary>
    public void AddPlain(string name, string content) => items[name] = content;

    /// <summary>
    /// 整个集合的文本形式：名称到内容的JSON对象
    /// </summary>
    public override string ToString() => JsonConvert.SerializeObject(items);
}
