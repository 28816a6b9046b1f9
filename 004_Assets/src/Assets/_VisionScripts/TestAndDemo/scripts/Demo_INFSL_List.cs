/*
 * Drives an infinite scroll list demo. Items are created hidden from a prefab, the list scrolls
 * upward at speed units per second, and the data comes from .prel JSON files the user picks.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 先读取文件，存储字典
/// </summary>
[System.Obsolete]
public class Demo_INFSL_List : InfinityScrollListBase<AssetInfo>
{
    public float speed = 35;
    [SerializeField]
    Demo_INFSL_Item prfab;
    protected override void Awake()
    {
        // Items read this static field to ask the list for their positions.
        Demo_INFSL_Item.controller = this;
    }
    private void FixedUpdate()
    {
        Redisplay();
    }
    public override InfinityScrollItem<AssetInfo> CreateItemPreview()
    {
        var n = Instantiate(prfab, transform);
        n.gameObject.SetActive(false);
        return n;
    }

    string json;
    List<AssetInfo> data;

    bool isread = false;
    void Update()
    {
        DynamicOffset += Vector2.up * Time.deltaTime * speed;

    }
    public override AssetInfo[] GetData()
    {
        // The dialog opens on the first call. Afterwards json holds the last file's text, or
        // isread stays true if nothing was chosen, so later calls return the cached list.
        if (!isread && string.IsNullOrEmpty(json))
        {
            isread = true;
            var bs = FileBrowser.OpenFiles("PREL|*.prel");
            data = new List<AssetInfo>();
            foreach (var b in bs)
            {
                json = File.ReadAllText(b);
                var ds = JsonMapper.ToObject<List<AssetInfo>>(json);
                data.AddRange(ds);
                isread = false;
            }
        }
        return data.ToArray();
    }
}
