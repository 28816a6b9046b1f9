/*
 * Shows the SRT subtitle text that matches the serialized time. Start loads the file named by
 * m_ReferenceFileName. Each Update then looks up the paragraphs that cover that time and shows the
 * first, or shows a placeholder when nothing was loaded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SubtitleSRT : SubtitleBase
{
	[SerializeField]
	private string m_ReferenceFileName;

	public string ReferenceFileName
	{
		get { return string.Empty; }
		set
		{
			m_ReferenceFileName = value;
			this.name = Path.GetFileName(m_ReferenceFileName);

		}
	}

	private SRT srt;
	[SerializeField]
	private float time;

	protected override void Start()
	{
		if (srt == null)
			srt = SRT.ReadFile(m_ReferenceFileName);
	}
	
	void Update () {
		if (srt != null)
		{
			SeekTime(time);
		}
		else
		{
			Text = "[没有找打字幕信息]";
		}
	}

	/// <summary>
	/// 设置时间
	/// </summary>
	/// <param name="time"></param>
	public void SeekTime(float time)
	{
		// Converts seconds to milliseconds, truncating; e.g. 2.5 s looks up 2500, and a paragraph
		// ending at exactly 2500 still matches, since both bounds are inclusive.
		SRT.SrtParagraph[] lines = GetSublines((int) (time*1000));
		if (lines.Length > 0)
		{
			Text = lines[0].Subtitles;
		}
		else
		{
			Text = string.Empty;
		}
	}
	/// <summary>
	/// 获取对应时间的字幕信息
	/// </summary>
	/// <param name="timeDetail">时间，以毫秒作为单位</param>
	SRT.SrtParagraph[] GetSublines(int timeDetail)
	{
		List<SRT.SrtParagraph> ps = new List<SRT.SrtParagraph>();
		for (int i = 0; i < srt.SubTitles.Length; i++)
		{
			SRT.SrtParagraph p = srt.SubTitles[i];
			if (timeDetail >= p.StartTime && timeDetail <= p.EndTime)
			{
				ps.Add(p);
			}
		}

		return ps.ToArray();
	}

}
