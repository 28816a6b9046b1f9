/*
 * Data for a text item, copied to and from a TMP_Text. The parent rect is 0.02 wider than
 * InputWidth, so a width of 0.42 deploys as 0.44 and reads back as 0.42.
 */
using TMPro;
using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 文本对象
    /// </summary>
    public class VisionText : VisionItem
    {
        /// <summary>
        /// 文本内容指示
        /// </summary>
        public string PlainText { get; set; }
        /// <summary>
        /// 写入的文本数据
        /// </summary>
        public string TagText { get { return PlainText; } set { PlainText = value; } }
        /// <summary>
        /// 文本的大小信息
        /// </summary>
        public float InputWidth { get { return Size.x; } set { Size = value * Vector2.right; } }

        #region 信息
        /// <summary>
        /// Font and Style are replaced with new objects, not updated in place, by ReadFrom.
        /// </summary>
        public VisionFontInfo Font { get; set; }
        public VisionTextStyle Style { get; set; }
        #endregion

        public VisionText ()
        {
            GenerateUid ("text_");
            PlainText = "默认文本";
            InputWidth = 0.42f;
            Font = new VisionFontInfo ();
            Style = new VisionTextStyle ();
        }

        internal void ReadFrom(TMP_Text txt)
        {
            // TagText is an alias of PlainText.
            PlainText = TagText = txt.text;
            InputWidth = (txt.rectTransform.parent as RectTransform).sizeDelta.x-0.02f;
            // Keeps the width at 0.05 or more, even when the parent is narrower than the margin.
            InputWidth = Mathf.Clamp (InputWidth, 0.05f, float.PositiveInfinity);
            Font = VisionHelper.CreateFontInfo (txt);
            Style = VisionHelper.CreateStylePreset (txt);
        }

        internal void Deploy (TMP_Text txt)
        {
            // A very large height is set first so that preferredHeight, read after font and style
            // are loaded, reflects only the width.
            txt.text = PlainText;
            (txt.rectTransform.parent as RectTransform).sizeDelta = new Vector2 (InputWidth+0.02f, 1.6777215E+07f);
            VisionHelper.LoadFontInfo (txt, Font);
            VisionHelper.LoadStyle (txt, Style);
            (txt.rectTransform.parent as RectTransform).sizeDelta = new Vector2 (InputWidth+0.02f, txt.preferredHeight);
        }
    }
}
