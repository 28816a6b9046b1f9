/*
 * Keeps local history in an SQLite file named history.db: recently opened templates, files and
 * asset requests, plus font records. One static instance is created when the class is first used,
 * and its constructor creates every table. The static helpers all go through that instance's
 * connection. Each history-adding method first deletes any row with the same path or url and then
 * inserts a fresh one, so a path appears once with its latest time. The readers return rows newest
 * first, capped, and the file histories drop entries whose file no longer exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SQLite4Unity3d;
using Vision.Module;
using System.IO;

public class objectDao
{
    SQLiteConnection Conn;
    /// <summary>
    /// Shared instance behind every static helper; constructing it opens the database connection.
    /// </summary>
    internal static objectDao Database = new objectDao();
    internal static bool HasFontFile_MD5(string md5)
    {
        // Loads every FontFile row and compares md5 in memory rather than filtering in SQL.
        var ffs = Database.Conn.Query<FontFile>("select * from FontFile");
        return ffs.Find((ff) => ff.md5.Equals(md5)) != null;
    }

    internal static bool HasFontFile_FontName(string fontName)
    {
        string querySql = "select * from FontFile where FontName=?";
        List<FontFile> res = null;
        try
        {
            // The name is bound as a parameter; any query error is logged and the method then
            // reports false, as if no font matched.
            res = Database.Conn.Query<FontFile>(querySql, fontName);
        }
        catch (Exception e)
        {
            Debug.LogError($"sqlErr:{e.GetType().Name},{querySql}," + "objDao.l45");
        }
        return res != null && res.Count > 0;
    }

    internal static bool HasFontFile_FontName(FileInfo fileInfo)
    {
        // Uses the file name with its extension, so a file at Fonts/a.ttf is checked as FontName
        // "a.ttf".
        return HasFontFile_FontName(fileInfo.Name);
    }

    internal static void Add<T>(T go)
    {
        Database.Conn.Insert(go);
    }

    internal static List<T> Get<T>() where T : new()
    {
        // The table name is the type's short name: a type whose FullName is A.B.FontFile queries
        // "select * from FontFile", and a name without a dot is used as it is.
        string tableName = typeof(T).FullName;
        if (tableName.Contains("."))
        {
            tableName = tableName.Remove(0, tableName.LastIndexOf('.') + 1);
        }
        return Database.Conn.Query<T>("select * from " + tableName);
    }

    internal static void TryRemoveFontByFontName(string fontName)
    {
        Database.Conn.Query<FontFile>("delete from fontfile where FontName=?", fontName);
    }

    public objectDao()
    {
        // Tables are created here so every later query and insert finds them.
        Conn = new SQLiteConnection("history.db");  //创建数据库对象
        Conn.CreateTable<RequestItem>();
        Conn.CreateTable<OpenFileRecord>();
        Conn.CreateTable<FontFile>();
        Conn.CreateTable<FontFilePreview>();
        Conn.CreateTable<VisionEditorVersion>();
        Conn.CreateTable<FileRecord>();

    }

    public void AddOpenTemplateHistory(string fileName, string projectName, string editorversion)
    {
        if (File.Exists(fileName))
        {
            var record = new OpenFileRecord();
            record.filePath = fileName;
            record.templateName = projectName;
            record.editorVersion = editorversion;
            record.time = DateTime.Now;

            // Removing the old row before inserting keeps one record per path, carrying the newest
            // time and names.
            Conn.Query<OpenFileRecord>("delete from OpenFileRecord where filePath = ?", fileName);
            
            Add(record);
        }
    }

    public void AddOpenFileHistory(string fileName)
    {
        if (File.Exists(fileName))
        {
            var record = new FileRecord();
            record.filePath = fileName;
            record.displayName = Path.GetFileNameWithoutExtension( fileName);
            record.extension = Path.GetExtension( fileName);
            record.time = DateTime.Now;

            Conn.Query<FileRecord>("delete from FileRecord where filePath = ?", fileName);
            Add(record);
        }
    }

    public List<FileRecord> GetFileOpenHistory(string condiction="")
    {
        var items = new List<FileRecord>();
        try
        {
            // condiction is inserted as raw SQL before the ordering, e.g. "where extension =
            // '.x'". At most 35 rows are read, and rows whose files were deleted are removed
            // afterwards, so fewer may be returned.
            var recent = Conn.Query<FileRecord>(string.Format("select * from FileRecord {0} order by time desc limit {1}",condiction,35));
            items.AddRange(recent);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }

        items.RemoveAll((FileRecord item) => { return !File.Exists(item.filePath); });
        return items;
    }

    public List<OpenFileRecord> GetOpenFiles()
    {
        var items = new List<OpenFileRecord>();
        try
        {
            var recent = Conn.Query<OpenFileRecord>(string.Format("select * from OpenFileRecord order by time desc limit {0}", 35));
            items.AddRange(recent);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        items.RemoveAll((OpenFileRecord item) => { return !File.Exists(item.filePath); });
        return items;
    }

    public void UpdateList<T>(List<T> lst) where T:new()
    {
        var nlst = Get<T>();
        // Drops items already stored, matched through List.Contains and so by T's equality, then
        // inserts the rest.
        lst.RemoveAll((T item) => { return nlst.Contains(item); });
        Conn.InsertAll(lst);
    }

    public void AddOpenHistory(GraphicAssetsRequest item, byte[] thumbDat)
    {
        var record = new RequestItem(item, thumbDat);
        Conn.Query<RequestItem>("delete from RequestItem where url = ?", item.url);
        Add(record);
    }

    public List<RequestItem> GetOpenTemlate()
    {
        var items = new List<RequestItem>();
        try
        {
        // Newest 20 requests by openTime; unlike the file histories, these are not filtered by
        // file existence.
        var recent = Conn.Query<RequestItem>(string.Format("select * from RequestItem order by openTime desc limit {0}", 20));
        items.AddRange(recent);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return items;
    }


}
