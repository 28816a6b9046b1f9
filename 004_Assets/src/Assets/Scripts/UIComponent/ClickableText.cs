/*
 * ClickableItem whose Text property reads and writes the Text component looked up in Awake; until
 * then reads return null and writes are ignored.
 */
using CalraRio.Unity.Common;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ClickableText : ClickableItem
{
    public string Text { get { return txt?.text; } set { SetText(value); } }
    private Text txt;
    void Awake()
    {
        txt = MonoHelper.RawComponent<Text>(gameObject);
    }

    public void SetText(string text)
    {
        if (txt)
        {
            txt.text = text;
        }
    }
}
