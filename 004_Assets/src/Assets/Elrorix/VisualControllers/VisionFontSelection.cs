/*
 * Shows a popup list of fonts split into CN and EN sets, switched by the CNFonts toggle and
 * narrowed by the Filter text. init wraps each FontManager list in a FontListVirtualPanel of
 * PanelFontItemVirtual entries. RedrawPanel copies the chosen panel, filters it and computes the
 * scroll range. It then gives pooled PanelFontItem views only to entries whose virtual position
 * falls in the visible band. The slider maps [0,1] to PanelPosition in pixels, and the mouse wheel
 * moves the slider while the pointer is over the item container. SetOn places the popup and stores
 * a callback for SelectFont to invoke. Init must run first, since it builds the panels and wires
 * the UI events.
 */
#region namespace System
using System;
using System.Collections.Generic;
#endregion
#region namespace UnityEngine.UI
using UnityEngine.UI;
#endregion
namespace UnityEngine
{
    /// <summary>
    /// 虚拟层级 Virtual
    /// 主要用于实现无线可滚动叙事；
    /// 建立在VLevel基础上，当滚动条滚动后，会不停的刷新可见正文条目层级，最
    /// 终达到无限层级的滚动目的。
    /// </summary>
    public class VisionFontSelection : MonoUISingleton<VisionFontSelection>, IRangeProvider
    {
        #region Properties
        /// <summary>
        /// Scroll offset in pixels, set from the slider as Scrollable times the slider value.
        /// </summary>
        [Header("Properties")]
        public int PanelPosition = 0;
        public int Spacing = 5;
        public int FontItemHeight = 25;
        public float MouseSensitive = 1f;
        public BorderTD Border;
        #endregion

        #region Public Variables
        public Toggle CNFonts;
        public Button AddFonts;
        public InputField Filter;
        public Scrollbar Slider;
        #endregion

        #region Data Modul
        /// <summary>
        /// The pool of font item views. The check returns true only when the item's
        /// VirtualPanelPosition is between -295 and 25 inclusive, and false for a null reference.
        /// For example, -100 passes and 30 fails.
        /// </summary>
        [System.Serializable]
        class ds : UIPanelDataStruct<PanelFontItem>
        {
            protected override System.Func<PanelFontItem, bool> checkInVisibleMethod => (i) =>
            {
                // 不在范围呢误显示，并且是可销毁的
                var itemVirtual = i.Reference;
                if (itemVirtual == null) return false;
                int pos = itemVirtual.VirtualPanelPosition;
                int begin = 25;
                if (pos > begin) return false;
                var end = -295;
                if (pos < end) return false;
                return true;
            };

            /// <summary>
            /// Each new view is cloned beside the prefab, under the same parent, and prepared
            /// before use.
            /// </summary>
            protected override PanelFontItem instantiate()
            {
                var addItem = GameObject.Instantiate(prefab, prefab.transform.parent);
                addItem.Prepare();
                return addItem;
            }
        }
        [SerializeField]
        ds Ds;
        #endregion

        #region Private Variables
        [SerializeField] VisionFontSelectionBody body;
        List<VisionFontCreateInfo> CN_Fonts;
        List<VisionFontCreateInfo> EN_Fonts;
        FontListVirtualPanel vp_CN;
        FontListVirtualPanel vp_EN;
        RectTransform itemContainer;
        
        [SerializeField]
        bool _M_ISON;
        /// <summary>
        /// Pixels of content beyond the container height. It is set by UpdateScrollInfo and read by
        /// both the slider mapping and the wheel.
        /// </summary>
        int Scrollable;
        [SerializeField] RectTransform host;
        System.Action<VisionFont> OnSelectFont;
        #endregion

        #region Public Interface
        public static void SetOff()
        {
            MonoUISingleton<VisionFontSelection>.singleton.setOff();
        }
        public static void SetOn(Vector3 position, System.Action<VisionFont> func)
        {
            MonoUISingleton<VisionFontSelection>.singleton.setOn(position, func);
        }
        public static VisionFontSelection I => MonoUISingleton<VisionFontSelection>.singleton;
        /// <summary>
        /// True only when the singleton exists, is active in the hierarchy, and its body reports
        /// the pointer inside it.
        /// </summary>
        public static bool IsHovered =>
            singleton && singleton.gameObject.activeInHierarchy && singleton.body.IsHovered;
        #endregion

        #region Interface Implements

        /// <summary>
        /// Range reported through IRangeProvider, running from 20 down to -293.
        /// </summary>
        public int max => 20;
        public int min => -293;
        #endregion

        #region Unity Method
        protected void Start()
        {
            // The item container is the prefab's parent. The popup starts hidden until SetOn is
            // called.
            itemContainer = Ds.prefab.transform.parent as RectTransform;
            Ds.prefab.gameObject.SetActive(false);
            Ds.freeToUse = new Stack<PanelFontItem>();
            SetOff();
        }

        private void Update()
        {
            var mousePosition = UserInputUtility.MousePositionv2;

            var middle = (Vector2)itemContainer.position;
            var halfContainerSize = itemContainer.rect.size / 2f;

            // The pointer counts as over the list when it lies within half the container's size of
            // the container's position on both axes.
            var offset = mousePosition - middle;
            // 鼠标没有超出直边的范围，则接受鼠标的滚动动作
            _M_ISON = Mathf.Abs(offset.x) < halfContainerSize.x && Mathf.Abs(offset.y) < halfContainerSize.y;

            // 处理鼠标事件
            if (_M_ISON)
            {
                var mouse = UserInputUtility.GetMouseWheel();

                // 刻度[0 , 缩放长度] 相关联，所以需要整合差值量
                float pos = (PanelPosition + mouse * MouseSensitive) / Scrollable;

                Slider.value = Mathf.Clamp01(pos);
            }
        }
        #endregion

        #region Private Method

        private void init()
        {
            CN_Fonts = FontManager.GetCNFonts();
            EN_Fonts = FontManager.GetENFonts();
            Debug.LogFormat("{0}#{1}", CN_Fonts?.Count, EN_Fonts?.Count);
            // Running init again rebuilds both panels from FontManager; that happens after a font
            // is added. Each entry receives its list index.
            var cn = new PanelFontItemVirtual[CN_Fonts.Count];
            var en = new PanelFontItemVirtual[EN_Fonts.Count];

            for (int i = 0; i < cn.Length; i++)
            {
                cn[i] = new PanelFontItemVirtual(i) { Font = CN_Fonts[i] };
            }
            for (int i = 0; i < en.Length; i++)
            {
                en[i] = new PanelFontItemVirtual(i) { Font = EN_Fonts[i] };
            }

            vp_CN = new FontListVirtualPanel(cn);
            vp_EN = new FontListVirtualPanel(en);
        }

        private void RegisterEvent()
        {
            Slider.onValueChanged.AddListener(SliderValueChanged);
            CNFonts.onValueChanged.AddListener(ToggleValueChanged);
            Filter.onValueChanged.AddListener(OnFilterChanged);
            AddFonts.onClick.AddListener(TryAddFontFile);
        }

        private void TryAddFontFile()
        {
            // The callback receives the chosen file's path.
            FileBrowser.OpenFileAsync("字体文件|*.ttf;*.ttc;*.otf|所有文件|*", (fontFile) =>
            {
                action whenIsFont = () =>
                {
                    // 已经是字体文件了
                    CalraRio.Win32.MessageBox.ShowTopMost("该字体已经加入到字体库咯；");
                    return;
                };
                action_s whenIsInvalidFile = ss =>
                {
                    CalraRio.Win32.MessageBox.ShowTopMost("该文件不是正常的字体文件，请检查是否损坏");
                    return;
                };
                Func<bool> whenConfirmOverXT = () =>
                {
                    return CalraRio.Win32.MessageBox.ShowTopMost("库里已经有同名的字体了，是否继续?", "提示", CalraRio.Win32.DefaultButtons.YesNo) == CalraRio.Win32.DialogResult.Yes;
                };
                Func<bool> fontNameOverride = () =>
                {
                    return CalraRio.Win32.MessageBox.ShowTopMost("是否重命名字体名称?否则会覆盖之前的字体", "提示", CalraRio.Win32.DefaultButtons.YesNo) == CalraRio.Win32.DialogResult.Yes;
                };

                // The callbacks report an already-registered font or an invalid file, and ask
                // yes/no questions about a same-name font and about renaming. A null result ends
                // the handler with nothing registered.
                var file = VisionApp.FontCollection.CreateFontFile(fontFile, true, whenIsFont, whenIsInvalidFile, whenConfirmOverXT, fontNameOverride);
                if (file != null)
                {
                    var font = VisionApp.FontCollection.BuildVisionFontFrom(file, false);
                    if(font != null)
                    {
                        FontManager.RegisterFont(font);
                        // The font is registered twice with FontManager: once as the built
                        // VisionFont and once as a create-info record carrying a thumbnail.
                        FontManager.RegisterFont(new VisionFontCreateInfoBase { fontFileReference = file, thunbnail = FontFilePreviewCollection.GetThumbnail(file), CNSupport = font.CN_Support, FontName = font.FontName });
                        VisionApp.FontCollection.Add(file);
                        Global.Log.Normal("注册字体:" + file.TrueTypeName);
                        FontManager.FontNamesOverride.Add(file.FontName, file.TrueTypeName);
                        init();
                        // 立即更新下次选取的位置为0
                        SliderValueChanged(arg0: 0f);
                        SelectFont(font);
                    }
                    else
                    {
                        Debug.LogError("Build not vision-font from " + file.FontName);
                    }
                }
            });
        }

        private void OnFilterChanged(string arg0)
        {
            // A filter change takes the same reset path as switching the toggle.
            ToggleValueChanged(CNFonts.isOn);
        }

        private void ToggleValueChanged(bool arg0)
        {
            Ds.ClearAlreadyDisplay();
            // Setting a non-zero slider to 0 fires SliderValueChanged through onValueChanged, so
            // returning here avoids a second redraw. When the slider is already 0 no event fires,
            // so the redraw is called directly.
            if (Slider.value != 0f)
            {
                Slider.value = 0f;
                return;
            }
            SliderValueChanged(arg0: 0f);
        }

        /// <summary>
        /// callback value ranges [0,1]
        /// </summary>
        /// <param name="arg0"></param>
        private void SliderValueChanged(float arg0)
        {
            // For example, Scrollable 440 and a value of 0.5 give 220. The cast truncates any
            // fraction.
            PanelPosition = (int)(Scrollable * arg0);
            vp_CN.UpdateLocations();
            vp_EN.UpdateLocations();
            // Marks every shown item dirty so it refreshes against the updated locations.
            foreach (var item in Ds.alreadyDisplay)
            {
                item.SetDataDirty();
            }
            RedrawPanel();
        }

        // Turn on
        void setOn(Vector3 position, System.Action<VisionFont> func)
        {
            // Moves the host down by half its height from the given point.
            var half = host.rect.size.y / 2f;
            host.position = position - new Vector3(0f, half, 0f);
            // 设置回调
            OnSelectFont = func;
            // 设置激活
            gameObject.SetActive(true);
            // 生成框框
            RedrawPanel();
        }

        void RedrawPanel()
        {
            // The filter is applied to a new panel built from vp_CN or vp_EN rather than to the
            // stored panels themselves.
            var source = CNFonts.isOn ? vp_CN : vp_EN;

            var clone = Clone(source);

            clone.ApplyFilter(Filter.text);
            clone.UpdateLocations();
            UpdateScrollInfo(clone);
            RedrawList(clone);
        }

        FontListVirtualPanel Clone(FontListVirtualPanel source)
        {
            return new FontListVirtualPanel(source);
        }

        void UpdateScrollInfo(FontListVirtualPanel dat)
        {
            var first = dat.GetFirst();
            var last = dat.GetLast();

            // With no entries, Scrollable keeps its previous value.
            if (first == null) return;
            // The span from the first to the last entry plus one item height, minus the container
            // height. For example, positions 0 and -600 with 25 px items give 625, and a 300 px
            // container leaves Scrollable at 325 with slider size 0.48. When the content fits,
            // Scrollable goes negative and the size is left unchanged.
            int length = first.VirtualPanelPosition - last.VirtualPanelPosition;
            length = Mathf.Abs(length);

            length += FontItemHeight;

            Scrollable = length - (int)itemContainer.rect.size.y;
            if (Scrollable < 0)
            {
                return;
            }
            float length01 = itemContainer.rect.size.y / length;
            // Keeps the thumb at no less than 15% of the bar.
            length01 = Mathf.Clamp(length01, 0.15f, 1f);

            Slider.size = length01;
        }

        void RedrawList(FontListVirtualPanel virtualPanel)
        {
            virtualPanel.UpdateLocations();

            var willGet = new List<PanelFontItemVirtual>(virtualPanel.GetInRangeObjects());

            var hasPlay = Ds.Refresh();

            // Entries that Ds.Refresh reports as already shown, matched by Reference, get no
            // second view.
            willGet.RemoveAll(item => hasPlay.Find(go => go.Reference == item) != null);

            Regen(willGet.ToArray());
        }

        void Regen(PanelFontItemVirtual[] pvis)
        {
            for (int i = 0; i < pvis.Length; i++)
            {
                // Each view comes from the pool, is reset with Prepare, bound to its entry, and
                // tracked in alreadyDisplay.
                var item = Ds.GetT();
                item.Prepare();
                item.Set(pvis[i]);
                Ds.alreadyDisplay.Add(item);
            }
        }

        // Turn off
        void setOff()
        {
            // Clearing the callback keeps a later selection from reaching the previous caller. The
            // current selection is also cleared through VisionApp.Selecter when one exists.
            OnSelectFont = null;
            gameObject.SetActive(false);
            VisionApp.Selecter?.UpdateSelect(null);
        }

        #endregion

        #region Editor Event
        public void EV__Close()
        {
            SetOff();
        }
        #endregion

        #region 外部调用
        public static void Init()
        {
            singleton.init();
            singleton.RegisterEvent();
        }

        internal static void SelectFont(VisionFont vfont)
        {
            // The font is rebuilt before it reaches the callback, and it is then recorded as
            // TextPrefabsPanel's last active font.
            vfont.TryRebuild();
            singleton?.OnSelectFont?.Invoke(vfont);
            TextPrefabsPanel.SetLastActiveFont(vfont);
        }

        internal static void SelectFont(VisionFontCreateInfo font)
        {
            SelectFont(font.GetVisionFont());
        }

        internal static void SelectFont(PanelFontItemVirtual reference)
        {
            if (reference != null)
            {
                SelectFont(reference.Font);
            }
            // The popup closes even when no reference was given.
            SetOff();
        }

        /// <summary>
        /// Finds a font by exact FontName, searching the CN list before the EN list, and returns
        /// null when neither has it. It depends on init having filled both lists.
        /// </summary>
        public static VisionFont GetFontByCreation(string fontName)
        {
            foreach (var item in singleton.CN_Fonts)
            {
                if (string.Equals(item.FontName, fontName))
                {
                    return item.GetVisionFont();
                }
            }
            foreach (var item in singleton.EN_Fonts)
            {
                if (string.Equals(item.FontName, fontName))
                {
                    return item.GetVisionFont();
                }
            }
            return null;
        }
        #endregion
    }
}
