/*
 * Defines one stored font record: its file path, family name, library name and content hash, as
 * mapped by the SQLite attributes.
 */
using SQLite4Unity3d;
using System.Collections.Concurrent;
using System.Drawing.Text;
using UnityEngine;
using CalraRio.Win32;

public class FontFile
{
    /// <summary>
    /// Empty strings keep the stored text columns non-null for records built without arguments.
    /// </summary>
    public FontFile()
    {
        this.md5 = string.Empty;
        this.FilePath = string.Empty;
        this.FontName = string.Empty;
        this.TrueTypeName = string.Empty;
    }
    public FontFile(string fileName, string trueTypeName, string md5, string fontName)
    {
        this.md5 = md5;
        this.FilePath = fileName;
        this.FontName = fontName;
        this.TrueTypeName = trueTypeName;
    }
    [PrimaryKey, Unique, AutoIncrement]
    public int id { get; set; }
    public string FilePath { get; set; }
    public string TrueTypeName { get; set; }
    /// <summary>
    /// FontName and md5 are both unique, so inserting a second record with the same name or the
    /// same hash fails.
    /// </summary>
    [Unique]
    public string FontName { get; set; }
    [Unique]
    public string md5 { get; set; }
}
