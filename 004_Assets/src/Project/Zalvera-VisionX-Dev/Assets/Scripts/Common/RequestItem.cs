/*
 * Cached network template entry, stored as an SQLite row with its thumbnail bytes so
 * SetRequestDate can show it without refetching. The url is unique, index is the auto-increment
 * key, and openTime defaults to the creation time.
 */
using SQLite4Unity3d;
using System;

public class RequestItem
{
    public string title { get; set; }
    [Unique]
    public string url { get; set; }
    public string thumbnail { get; set; }
    public string watermark { get; set; }
    public string access;
    public byte[] thumb { get; set; }

    [PrimaryKey, AutoIncrement, Unique]
    public int index { get; set; }

    public DateTime openTime { get; set;} = DateTime.Now;

    /// <summary>
    /// Lets code such as the SQLite mapper build an empty instance and fill its properties.
    /// </summary>
    public RequestItem()
    {

    }

    /// <summary>
    /// openTime is not set here, so it keeps the DateTime.Now value from its initializer.
    /// </summary>
    public RequestItem(GraphicAssetsRequest item, byte[] thumbDat)
    {
        this.title = item.title;
        this.url = item.url;
        this.thumbnail = item.thumbnail;
        this.access = item.access;
        this.watermark = item.watermark;
        this.thumb = thumbDat;
    }
}
