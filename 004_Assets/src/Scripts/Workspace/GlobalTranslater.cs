/*
 * Shows a translated copy of the parent object's Text. Each FixedUpdate, the parent's text is
 * looked up as a key in the Resource section of global.ini, and this Text shows the result, or the
 * raw text when there is no entry.
 */
using IniParser.Parser;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GlobalTranslater : MonoBehaviour
{
    Text display;
    Text follow;
    readonly IniFile Global = new IniFile("global.ini");
    readonly string Section = "Resource";
    private void Start()
    {
        display = GetComponent<Text>();
        follow = transform.parent.GetComponent<Text>();
        if (!display || !follow)
            throw new System.Exception("未能找到满足的结构");
    }
    /// <summary>
    /// Last parent text that found a translation; the lookup is skipped while the parent still
    /// shows it. A miss resets it to empty, so the lookup repeats each step.
    /// </summary>
    string translated = string.Empty;
    private void FixedUpdate()
    {
        if (follow.text.Equals(translated)) return;
        var text = Global.Read(follow.text, Section);
        if (string.IsNullOrEmpty(text))
        {
            display.text = follow.text;
            translated = string.Empty;
            return;
        }
        display.text = text;
        translated = follow.text;
    }
}
