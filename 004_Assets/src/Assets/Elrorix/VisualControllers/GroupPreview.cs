/*
 * Shows the editor's active canvases as a vertically scrolling list of preview items in a strip on
 * the left of the screen. Each frame, unless the 2D block editor or camera roaming is active, it
 * redraws the list. When the mouse is inside the strip, it also scrolls by the wheel. Items are
 * cloned from the inactive Prefab. GetData both supplies the canvas array and toggles the
 * empty-list placeholder.
 */
#region namespace UnityEngine.EventSystems
using UnityEngine.EventSystems;
#endregion
#region namespace UnityEngine
namespace UnityEngine
{
    /// <summary>
    /// 图框控制器
    /// 可滚动图框调整
    /// 预制方式是为了优化性能
    /// </summary>
    public class GroupPreviewController : InfinityScrollDragableListBase<MonoVisionCanvas>
    {
        #region Properties 参数和属性

        [Header("组视图属性")]
        [SerializeField] private GroupPreviewItemV2 Prefab;
        [Header("组视图属性")]
        [SerializeField] private GameObject WhenListEmptyShow;

        [SerializeField] private float Elasticity = 1f;

        [SerializeField] private float Damping = 10f;
        #endregion

        #region Interface Implements


        protected override float MouseSensetive => 35000f;

        protected override float VerticalScrollFixed => 45f;

        /// <summary>
        /// Screen-pixel bounds of the strip: x below 185, with y above 55 and below Screen.height -
        /// 160.
        /// </summary>
        public override bool MouseOn
        {
            get
            {
                var mp = UserInputUtility.MousePositionv2;
                return mp.x < 200f - 15f &&
                    mp.y > 55f &&
                    mp.y < Screen.height - 160;
            }
        }
        #endregion
        #region Mono Methods 
        protected override void Awake()
        {
            // Registers this controller in a static field, so the last instance to wake is the one
            // every item sees.
            GroupPreviewItemV2.controller = this;
        }
        protected override void Start()
        {
            // Prefab stays inactive and serves only as a template. The vertical scrollbar is
            // hidden.
            Prefab.gameObject.SetActive(false);
            viewScrollbarY.gameObject.SetActive(false);
        }

        private void Update()
        {
            // 工作台打开状态下，不处理预览信息
            if (VisionApp.Block2DEditor) return;
            if (CameraRoamMode.Roaming) return;

            Redisplay();
            if (CanMouseScrollView())
            {
                PersonalScrollWheel();
            }
        }

        /// <summary>
        /// Uses its own bounds, which differ slightly from MouseOn: x up to 200 and y from 40.
        /// </summary>
        private bool CanMouseScrollView()
        {
            var vect3 = Input.mousePosition;

            if (vect3.x > 200f) return false;


            if (vect3.y < 40f) return false;

            if (vect3.y > Screen.height - 160) return false;

            return true;
        }

        private void PersonalScrollWheel()
        {
            var vcs = GetData();
            if (vcs == null) return;
            // Each item takes 115 px, and the window is the screen height minus 243. For example,
            // 10 canvases on a 1080 px screen give 1150 - 837 = 313 px of scroll. When the content
            // fits, the range is negative and the wheel is ignored.
            var contentLength = 115 * vcs.Length;
            var windowHeight = Screen.height - 65 - 178;
            var scrollHeight = contentLength - windowHeight;
            if (scrollHeight < 0) return;
            // The wheel delta is scaled by frame time and MouseSensetive, then clamped to the
            // range [0, scrollHeight].
            DynamicOffset.y += UserInputUtility.GetMouseWheel() * Time.deltaTime * MouseSensetive;
            DynamicOffset.y = Mathf.Clamp(DynamicOffset.y, 0, scrollHeight);
        }

        #endregion
        #region UI Pane 
        public override InfinityScrollDragableItem<MonoVisionCanvas> CreateItemPreview()
        {
            // Clones are parented under this transform and start inactive.
            var ipre = Instantiate(Prefab, transform);
            ipre.gameObject.SetActive(false);
            return ipre;
        }

        public override bool InDisplayArea(Vector2 location)
        {
            // An item counts as displayed when its x keeps half a child width clear of both edges.
            // Its y must also lie between 1.5 child heights above the top and half a child height
            // below the bottom, where y runs negative downward.
            var mean = (location.x >= 0.5f * childSize.x && location.x < DisplayWidth - 0.5f * childSize.x);
            var mean2 = (location.y < 1.5f * childSize.y && location.y > -DisplayHeight - 0.5f * childSize.y);
            return mean && mean2;
        }
        #endregion
        #region 自定义正文数据

        /// <summary>
        /// Returns a new array, or null when no list exists. As a side effect it shows the
        /// placeholder on null or empty.
        /// </summary>
        public override MonoVisionCanvas[] GetData()
        {
            var dat = VisionApp.Editor?.Data?.CanvasDataActives?.ToArray();
            if(dat==null || dat.Length == 0)
            {
                WhenListEmptyShow.SetActive(true);
            }
            else
            {
                WhenListEmptyShow.SetActive(false);
            }
            return dat;
        }
        #endregion
    }
}
#endregion
