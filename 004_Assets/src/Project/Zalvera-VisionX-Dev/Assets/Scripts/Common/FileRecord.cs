/*
 * SQLite row for a file: a unique path, display name, time and extension, keyed by an
 * auto-increment id.
 */
using SQLite4Unity3d;
using System;

public class FileRecord
{
    [Unique]
    public string filePath { get; set; }
    public string displayName { get; set; }
    public DateTime time { get; set; }
    public string extension { get; set; }

    [PrimaryKey, Unique, AutoIncrement]
    public int id { get; set; }
}
