/*
 * Holds one graphic asset entry as delivered in a response's data array, and loads its thumbnail
 * and watermark images into the UI.
 */
using CalraRio.Unity;
using LitJson;
using System;
using UnityEngine;

public class GraphicAssetsRequest
{
	/// <summary>
	/// 标题
	/// </summary>
	public string title { get; set; }
	/// <summary>
	/// 模型网络地址
	/// </summary>
	public string url { get; set; }
	/// <summary>
	/// 缩略图网络地址
	/// </summary>
	public string thumbnail { get; set; }
	public string access { get; set; }
	/// <summary>
	/// 水印
	/// </summary>
	public string watermark { get; set; }

	internal bool handleThumbnail(Action<Texture2D> finish, Func<string, bool> match, Action<string> sets)
	{
		var b = this.handleThumbnail(finish, match,out var sid);
		sets.Invoke(sid);
		return b;
	}
	/// <summary>
	/// Each thumbnail request is tagged with a new short id handed back to the caller. Then 0.125 s
	/// after the image arrives, finish runs only if match still accepts that id, so results for
	/// superseded requests are dropped.
	/// </summary>
	internal bool handleThumbnail(Action<Texture2D> finish, Func<string, bool> match,out string uid)
	{
		var sid = UidGenerator.GetShortId();
		uid = sid;
		return DownloadHelper.DownloadThumbnailAsync(thumbnail,(t)=> {
			CoroutineHelper.DoInLater(() => {
				if(match.Invoke(sid))
					finish?.Invoke(t);
			}, .125f);
		});
	}

	internal void handleWaterMark(UnityEngine.UI.RawImage m_watermark)
	{
		if (!m_watermark) return;
		if (!string.IsNullOrEmpty(this.watermark))
		{
			DownloadHelper.DownloadImgAsyncOnNet(this.watermark, (watermark) =>
			{
				if (!watermark) return;
				m_watermark.gameObject.SetActive(true);
				m_watermark.texture = watermark;
				m_watermark.SetNativeSize();
				// The watermark is offset by integer halves of its size, so a 200×100 image sits
				// at (-100, -50) from its anchor.
				var vecs = new Vector2(watermark.width / -2, watermark.height / -2);
				m_watermark.rectTransform.anchoredPosition = vecs;
			});
		}
		else
			m_watermark.gameObject.SetActive(false);
	}
}
public class EvravelRespone
{
	public int status { get; set; }
	public GraphicAssetsRequest[] data { get; set; }
}
