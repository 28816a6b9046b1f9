/*
 * SQLite row for an opened file path, with its template name, editor version and time, keyed by an
 * auto-increment id.
 */
using SQLite4Unity3d;
using System;

public class OpenFileRecord
{
    [Unique]
    public string filePath { get; set; }
    public string templateName { get; set; }//模板名称，以区分是从哪个项目下导出的项目
    public string editorVersion { get; set; }//编辑器版本号，避免渲染器尺寸比例不一致而导致的问题
    public DateTime time { get; set; }
    [PrimaryKey, Unique, AutoIncrement]
    public int id { get; set; }
}
