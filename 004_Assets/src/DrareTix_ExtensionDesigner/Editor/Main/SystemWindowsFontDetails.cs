/*
 * Two shapes of one font record: one mapped by SQLite4Unity3d to a table keyed by an
 * auto-incremented index with unique origin paths, and a plain one whose thumbnail is a string
 * instead of bytes.
 */
using SQLite4Unity3d;

public class SystemWindowsFontDetails
{
    /// <summary>
    /// The database assigns index on insert.
    /// </summary>
    [Unique]
    [PrimaryKey]
    [AutoIncrement]
    public int index { get; set; }

    [Unique]
    public string originPath { get; set; }

    public string FontName { get; set; }

    public string FontNameOriginal { get; set; }

    public string FontNameSystem { get; set; }

    public string FontFamilyName { get; set; }

    public string fontHash { get; set; }

    public byte[] fontThumb { get; set; }
}

public class SystemWindowsFontDetailsString
{
    public int index { get; set; }

    public string originPath { get; set; }

    public string FontName { get; set; }

    public string FontNameOriginal { get; set; }

    public string FontNameSystem { get; set; }

    public string FontFamilyName { get; set; }

    public string fontHash { get; set; }

    public string fontThumb { get; set; }
}
