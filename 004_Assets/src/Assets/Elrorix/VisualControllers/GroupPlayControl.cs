/*
 * Drives the scene stepping bar. Its buttons create a new canvas or move the editor's selection to
 * the first, previous, next or last canvas through Editor.SelectAs. Each frame the label shows the
 * selected canvas's 1-based position over the count of active canvases. When there are no active
 * canvases, it shows a blank-scene text and disables the four navigation buttons instead.
 */
#region namespace Vision.Editor
using Vision.Editor;
#endregion
#region namespace UnityEngine.UI
using UnityEngine.UI;
#endregion
#region 场景播放控制器
namespace UnityEngine
{
    /// <summary>
    /// 场景播放控制器
    /// </summary>
    public class GroupPlayControl : MonoBehaviour
    {
        #region Properties
        public Button CreateNew;
        public Button First;
        public Button Pre;
        public Button Next;
        public Button Last;
        public Text ProcessDisplay;
        
        #endregion
        #region Private Variables
        /// <summary>
        /// Reads VisionApp.Editor on every access rather than caching it.
        /// </summary>
        public static VisionEditor Editor => VisionApp.Editor;
        #endregion

        #region Mono Methods
        void Start()
        {
            CreateNew.onClick.AddListener(() =>
            {
                VisionApp.Editor.BuildNewCanvas();
            });

            First.onClick.AddListener(SetCurrentSelectCanvasFirst);
            Pre.onClick.AddListener(SetCurrentSelectCanvasPreviours);
            Next.onClick.AddListener(SetCurrentSelectCanvasNext);
            Last.onClick.AddListener(SetCurrentSelectCanvasLast);
        }

        private void SetCurrentSelectCanvasLast()
        {
            Editor.SelectAs(-1);
        }

        private void SetCurrentSelectCanvasNext()
        {
            if (Editor.Data.CurrentSelectedCanvas)
            {
                // Steps from the selected canvas's GroupIndex. At either end, the out-of-range
                // index is passed to SelectAs unchecked. With nothing selected, Next falls back to
                // Last.
                Editor.SelectAs(Editor.Data.CurrentSelectedCanvas.GetCanvasItem().GroupIndex + 1);
            }
            else
            {
                SetCurrentSelectCanvasLast();
            }
        }

        private void SetCurrentSelectCanvasPreviours()
        {
            if (Editor.Data.CurrentSelectedCanvas)
            {
                // With nothing selected, Previous falls back to First.
                Editor.SelectAs(Editor.Data.CurrentSelectedCanvas.GetCanvasItem().GroupIndex - 1);
            }
            else
            {
                SetCurrentSelectCanvasFirst();
            }
        }

        private void SetCurrentSelectCanvasFirst()
        {
            Editor.SelectAs(1);
        }

        void Update()
        {
            // When Editor, Data or the list is null, the chain yields null, and null == 0 is
            // false. Execution then continues and the buttons are enabled.
            if (Editor?.Data?.CanvasDataActives?.Count == 0)
            {
                ProcessDisplay.text = "空白场景";
                First.interactable = Pre.interactable = Next.interactable = Last.interactable = false;
                return;
            }
            First.interactable = Pre.interactable = Next.interactable = Last.interactable = true;

            var cur = Editor.Data?.CurrentSelectedCanvas;
            // For example, selecting the third of five canvases shows "3/5". With no selection the
            // label shows "0/5".
            ProcessDisplay.text = string.Format("{0}/{1}", GetSerializeIndex(cur), Editor?.Data?.CanvasDataActives.Count);
        }

        /// <summary>
        /// Finds the canvas by reference with a linear search and returns its 1-based position. It
        /// returns 0 when the canvas is null or destroyed (Unity's bool conversion), when the list
        /// is null, or when the canvas is not in the list.
        /// </summary>
        internal static int GetSerializeIndex(MonoVisionCanvas mvc)
        {
            if (!mvc) return 0;

            var allGroups = Editor?.Data?.CanvasDataActives;

            if (allGroups == null) return 0;

            for (int i = 0; i < allGroups.Count; i++)
            {
                if (Editor.Data.CanvasDataActives[i] == mvc)
                {
                    return i + 1;
                }
            }
            return 0;
        }
        #endregion
    }
}
#endregion
