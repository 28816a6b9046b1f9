/*
 * Runs a colour picker panel built on a hue slider and a two-dimensional ColorField. The slider
 * picks a fully saturated base colour; the field's x blends white into it and y scales the result,
 * and color recomputes this on every read. ApplyColorState runs the inverse, turning any colour
 * back into slider value and field position, and the hex input, screen straw and cancel all go
 * through it. HexStringLock keeps the input field's listeners from reacting to text the code
 * writes itself.
 */
using Battlehub.Utils;
using CalraRio.WindowsForm;
using CalraRio.Unity.Common;
using CalraRio.Win32;
using LitJson;

using System.IO.Pipes;

using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine.Networking;
using Mono.Reflection;
using ZFBrowserList;

namespace Evravel
{
    public class ColorPicker : EditorPanel<ColorPicker>
    {
        public static ColorPicker I
        {
            get
            {
                return instance;
            }
        }

        #region accessors  
        /// <summary>
        /// 取得当前的颜色值
        /// </summary>
        public Color color
        {
            get
            {
                m_Color = GetColorFieldColor();
                m_Color.a = 1;
                m_Color = m_Color.Clamp();
                return m_Color;
            }
        }
        private Color m_Color;
        [SerializeField]
        Button ColorStraw;

        [SerializeField]
        InputField HexColorTxt;
        const string HexPattern = "[^0123456789abcdACBDefEF]";
        [SerializeField]
        Image colorDisplayer;
        [SerializeField]
        Image PixelPicker;
        [SerializeField]
        ColorField ColorField;      //主视野算法层
        [SerializeField]
        Slider baseColorSlider;     //色环选择器

        [SerializeField]
        ColorBlockHistory history; //最近颜色

        #region layout relative
        [SerializeField]
        Button submit;
        [SerializeField]
        Button cancel;
        [SerializeField]
        Button close;
        #endregion

        Action onClose;
        protected Color baseColor
        {
            // Three triangle waves a third of the slider range apart. Example: v=0 gives red
            // (1,0,0), v=1/6 gives yellow (1,1,0), v=1/3 gives green (0,1,0). Equal channels fall
            // back to red.
            get
            {
                Color rst = Color.white;
                float v = baseColorSlider.value;
                rst.r = v > 0.5f ? p2Color(1 - v) : p2Color(v);
                rst.g = p2Color((0.333333333f) - v);
                rst.b = p2Color((0.6666666f) - v);
                rst.Clamp();
                if (rst.r == rst.g && rst.r == rst.b)
                    return Color.red;
                return rst;

            }
            set
            {
                // Inverts the getter for colours with one channel exactly 0, which GetBaseColor
                // produces by subtracting the minimum; with no zero channel the slider stays put.
                // Example: (0,1,0) takes the r==0 branch with b≠1: v = 1/2 + (0−1)/6 = 1/3.
                float v = 0;
                var c = value;

                if (c.r == 0)
                {
                    if (c.b == 1)
                    {
                        v = 1 / 2f + (1 - c.g) / 6;
                    }
                    else
                    {
                        v = 1 / 2f + (c.b - 1) / 6;
                    }
                }
                else if (c.g == 0)
                {
                    if (c.r == 1)
                    {
                        v = 5 / 6f + (1 - c.b) / 6;
                    }
                    else
                    {
                        v = 5 / 6f - (1 - c.r) / 6;
                    }
                }
                else if (c.b == 0)
                {
                    if (c.g == 1)
                    {
                        v = 2 / 12f + (1 - c.r) / 6;
                    }
                    else
                    {
                        v = 2 / 12f - (1 - c.g) / 6;
                    }
                }
                else
                {
                    return;
                }
                baseColorSlider.value = v;
            }
        }
        #endregion

        /// <summary>
        /// 取得颜色的接口
        /// </summary>
        public static Color Color
        {
            get
            {
                return I.color;
            }
        }

        public static bool IsOn
        {
            get
            {
                return I && I.isOn;
            }
        }

        #region public methods

        /// <summary>
        /// 显示归纳
        /// </summary>
        /// <param name="color">初始化归纳</param>
        public void Show(Color color, Action act = null)
        {
            this.SetOn();
            // startColor is what cancel restores; onClose is replaced on each call, so only the
            // latest caller is notified.
            this.startColor = color;
            SetColor(color);
            ApplyColorState(color);
            onClose = act;
        }
        Color startColor;

        /// <summary>
        /// 隐藏，在等于结束后调用
        /// </summary>
        internal void Hide()
        {
            this.Close();
        }

        #endregion
        private bool panelState()
        {
            return this.isOn;
        }

        #region
        protected override void Awake()
        {
            base.Awake();
            VisionApp.Register2DLockers(panelState);
        }

        private void OnDestroy()
        {
            VisionApp.UnRegister2DLockers(panelState);
        }
        #endregion
        void Start()
        {
            lockf = () => gameObject.activeInHierarchy;
            HexColorTxt.onValueChanged.AddListener(v =>
            {
                if (HexStringLock) return;

                HexStringLock = true; //临时锁定

                string str = "#" + Regex.Replace(v, HexPattern, string.Empty);
                HexColorTxt.text = str.ToUpper();

                HexStringLock = false;
            });

            HexColorTxt.onEndEdit.AddListener(v =>
            {
                if (HexStringLock) return;

                HexStringLock = true; //临时锁定

                v = ClampColorText(v);
                HexColorTxt.text = "#" + v.ToUpper();

                var color = v.HexStringToColor();
                DisplayColor(color);
                print(v + " ++++ " + color);

                HexStringLock = false;
            });
            ColorStraw.onClick.AddListener(PickColorOnScreen);

            ColorField.OnColorPositionChanged = (Vector2 p) =>
            {
                SetColor(GetColorFieldColor());
            };

            baseColorSlider.onValueChanged.AddListener(v =>
            {
                ColorField.SetBaseColor(baseColor);
                SetColor(GetColorFieldColor());
            });

            // Listeners fire in the order added, so Hide and the onClose callback run before
            // SetHistory stores the colour.
            submit.onClick.AddListener(Hide);
            submit.onClick.AddListener(SetHistory);
            close.onClick.AddListener(Hide);
            cancel.onClick.AddListener(() =>
            {
                SetColor(startColor);
                ApplyColorState(startColor);
                Hide();
            });
            // Starts hidden; onClose is still null here, so no callback runs.
            Close();
        }
        void SetHistory()
        {
            history.UseColor(color);
        }
        string ClampColorText(string v)
        {
            // Examples: "#F0A" becomes "FF00AA"; "1234" becomes "001234"; "12345" becomes
            // "012345"; six characters pass through; shorter text is padded with 'F' to eight, so
            // "12" becomes "12FFFFFF"; longer text is returned unchanged.
            if (v.StartsWith("#"))
            {
                v = v.Remove(0, 1);
            }
            if (v.Length == 3)
            {//RGB
                var sb = new StringBuilder(6);

                sb.Append(new char[]
                {
                    v[0],v[0], //R
                    v[1],v[1], //G
                    v[2],v[2], //B
                });
                return sb.ToString();
            }

            if (v.Length == 4)
            {
                //RGBA
                var sb = new StringBuilder(6);
                sb.Append(new char[]
                {
                    '0','0', //Alpha Is not used here;
                    v[0],v[1], //R
                    v[2],v[3], //G

                });
                return sb.ToString();
            }

            if (v.Length == 5)
            {
                //填补 0位
                var sb = new StringBuilder(6);
                sb.Append(new char[]
                {
                    '0',
                    v[0],v[1], //R
                    v[2],v[3], //G
                    v[4],
                });
                return sb.ToString();
            }

            if (v.Length == 6)
            {
                return v;
            }
            var str = new StringBuilder(v);
            for (int i = v.Length; i < 8; i++)
            {
                str.Append('F');
            }
            return str.ToString();
        }
        bool HexStringLock;
        Func<bool> lockf;
        void Update()
        {
            if (!isOn)
            {
                return;
            }
            //以下为更新逻辑
            colorDisplayer.color = color;
            // The text is left alone while focused so typing is not overwritten; the lock stops
            // the value-changed listener from rewriting it.
            if (!HexColorTxt.isFocused)
            {
                HexStringLock = true;
                HexColorTxt.text = color.ToHexString();
                HexStringLock = false;
            }
            VisionApp.ResetCloseTime(0.2f);

         
        }
        public void PickColorOnScreen()
        {
            using (var dlg = new PickColorDialogBase())
            {
                //取色逻辑  
                System.Drawing.Color color = dlg.ShowAndBlock();
                this.ApplyColorState(color.ToColor());
            }
        }

        public void Close()
        {
            this.SetOff(true);
            if (onClose != null)
            {
                onClose();
            }
        }
        public void ApplyImageColor(Image img)
        {
            ApplyColorState(img.color);
        }
        //应用颜色到选择器上
        void ApplyColorState(Color color)
        {
            // Assigning baseColor moves the slider, whose listener recomputes the colour from the
            // old field position; SetFieldPosition afterwards moves the field to where the
            // requested colour is reproduced.
            SetColor(color);

            Color baseColor = GetBaseColor(color);
            ColorField.SetBaseColor(  baseColor);
            this.baseColor = baseColor;

            SetFieldPosition(this.baseColor, color);
        }

        void SetFieldPosition(Color baseColor, Color color)
        {
            // y is the largest channel and x is 1 − min/max; black gives x=1. Example: (1,0.5,0.5)
            // gives y=1, x=0.5, which GetColorFieldColor maps back to 0.5·white + 0.5·red =
            // (1,0.5,0.5).
            Vector2 pos = new Vector2();
            var min = Mathf.Min(color.r, color.b, color.g);
            pos.y = Mathf.Max(color.r, color.b, color.g);
            pos.x = pos.y == 0 ? 1 : 1 - (min / pos.y);
            ColorField.ColorPosition = pos;
        }
        Color GetBaseColor(Color color)
        {
            // Example: (0.8,0.4,0.2) minus its minimum is (0.6,0.2,0), divided by 0.6 gives
            // (1,0.333,0). Black and greys fall back to red.
            if (color.r == 0 && color.g == 0 && color.b == 0)
            {
                return Color.red;
            }
            var min = Mathf.Min(color.r, color.g, color.b);
            color.r -= min;
            color.b -= min;
            color.g -= min;
            var max = Mathf.Max(color.r, color.g, color.b);
            if (max == 0){
                return Color.red;
            }            
            return color / max;
        }
        #region privates

        //组件

        IEnumerator DeleteInLater(string fname)
        {
            yield return new WaitForSeconds(0.5f);
            System.IO.File.Delete(fname);
        }

        void SetColor(Color color)
        {
            // m_Color keeps alpha 1, while the swatch gets the colour with its own alpha.
            m_Color = color;
            m_Color.a = 1;
            colorDisplayer.color = color;
        }

        void DisplayColor(Color c)
        {
            ApplyColorState(c);
        }
        Color GetColorFieldColor()
        {
            Vector2 cc = ColorField.ColorPosition;

            Color m_Color = default(Color);
            // Example: position (0.5,0.8) with a red base gives (1,0.5,0.5)·0.8 = (0.8,0.4,0.4).
            m_Color = (1 - cc.x) * Color.white + cc.x * baseColor;//从中心到 四角
            m_Color *= cc.y;//光泽度

            m_Color.a = 1;

            return m_Color;

        }
        private float p2Color(float p)
        {
            // Gives 1 for |p| up to 1/6, falling linearly to 0 at 1/3; p=0.25 gives 2−1.5 = 0.5.
            p = Mathf.Abs(p);
            if (p <= 0) return 1;
            return Mathf.Clamp01(2 - 6 * p);
        }
        public static void Show(Color c, Action<Color> callback)
        {
            // The callback reads I.color when the panel closes, not the colour passed in.
            I.Show(c,() => callback(I.color));
        }

        #endregion
    }
}
