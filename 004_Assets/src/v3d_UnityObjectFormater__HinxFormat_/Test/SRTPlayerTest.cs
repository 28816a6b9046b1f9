/*
 * Shows subtitles from an SRT file in a UI Text, following Time.time. Start reads the paragraphs
 * and sorts them by start time. Update applies TimeSpeed as the global time scale, so playback can
 * be sped up. FixedUpdate looks up the paragraph active now and writes its lines to the Text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SRTPlayerTest : MonoBehaviour
{
    [SerializeField] Text txt;
    [SerializeField] string m_SrtFile = string.Empty;
    [Range(1,99)]
    public float TimeSpeed = 1;
    SRT srt;
    private void Start()
    {
        if (!txt)
        {
            txt = FindObjectOfType<Text>();
        }
        srt = SRT.ReadFile(m_SrtFile);
        if(srt == null)
        {
            Debug.LogError("read not srt");
        }
        var val = new List<SRT.SrtParagraph>(srt.SubTitles);
        // Seek relies on this order when it returns null at the first paragraph that starts after
        // now.
        val.Sort((a, b) => { return a.StartTime.CompareTo(b.StartTime); });
        srt.SubTitles = val.ToArray();
      
    }
    private void Update()
    {
        Time.timeScale = TimeSpeed;
    }

    private void FixedUpdate()
    {
        var n = Seek();
        var s = GetSublines(n);
        txt.text = s;

    }

    private string GetSublines(SRT.SrtParagraph srt)
    {
        if (srt == null)
            return string.Empty;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < srt.Subtitles.Length; i++)
        {
            sb.AppendLine(srt.Subtitles[i]);
        }
        return sb.ToString();
    }

    private SRT.SrtParagraph Seek()
    {
        // Times are compared in milliseconds: Time.time 1.5 gives 1500. The middle paragraph's end
        // time decides whether only the first half or only the second half is scanned. A match
        // needs start < now < end, both strict.
        int i = (int)(Time.time * 1000);
        int v= srt.SubTitles.Length/2;
        if ( i < srt.SubTitles[v].EndTime)
        {
            for (int index = 0; index <= v; index++)
            {
                if (srt.SubTitles[index].StartTime > i)
                    return null;
                if (i > srt.SubTitles[index].StartTime && i < srt.SubTitles[index].EndTime)
                {
                    return srt.SubTitles[index];
                }
            }
            return null;
        }
        for (int index = v; index < srt.SubTitles.Length; index++)
        {
            if (srt.SubTitles[index].StartTime > i)
                return null;
            if (i > srt.SubTitles[index].StartTime && i < srt.SubTitles[index].EndTime)
            {
                return srt.SubTitles[index];
            }
        }
        return null;
    }
}
