/*
 * Holds the 2D editor's static entry points. Initialize creates the raycaster, editor and
 * selecter, and Run drives them once per frame in a fixed order. Run does nothing until Initialize
 * has created the editor. The focus helpers point the camera at the selection or at the project's
 * scene center. TryAlignCanvasToCurrentView moves the selected canvas as one recorded change.
 */
using Vision.Manager;

namespace Vision.Editor
{
    /// <summary>
    /// 2D编辑器的入口：编辑器、选择器与鼠标射线，进入编辑场景时创建，每帧运行
    /// </summary>
    public static class VisionEditorUtility
    {
        public static VisionEditor Editor { get; private set; }
        public static VisionSelecter Selecter { get; private set; }
        /// <summary>
        /// 鼠标射线与当前画布（或选中对象）平面的交点
        /// </summary>
        public static IVisionRaycasyter Caster { get; private set; }

        /// <summary>
        /// 进入编辑场景：新建编辑器（数据、工具、撤销历史）、选择器与射线
        /// </summary>
        public static void Initialize()
        {
            Caster = new VisionRaycaster();
            Editor = new VisionEditor();
            Selecter = new VisionSelecter();
            GroupPreviewItemV2.Init(); // the canvas list's hovered items
        }

        /// <summary>
        /// 编辑状态下每帧：更新输入与射线，运行快捷键与工具，处理点选/框选（工具在松开鼠标时已标记本帧的选择），最后是保存的快捷键与自动保存
        /// </summary>
        public static void Run()
        {
            if (Editor == null)
                return;
            // Input is updated first so the caster, editor and selecter all read the same frame's
            // state.
            UserInputUtility.Run();
            var data = Editor.Data;
            // The ray plane is the selected canvas if there is one, otherwise the selected object.
            // With neither, or with no main camera, the caster does not run this frame.
            var plane = data.CurrentSelectedCanvas ? data.CurrentSelectedCanvas.transform
                : data.CurrentSelect ? data.CurrentSelect.transform : null;
            if (plane && UnityEngine.Camera.main)
                Caster.Run(plane);
            Editor.Run();
            Selecter.Run();
            Editor.Saver.Run();
        }

        /// <summary>
        /// 镜头聚焦到当前选中的对象
        /// </summary>
        public static void FocusToCurrent()
        {
            var current = Editor?.Data?.CurrentSelect;
            if (current)
                CameraView.Singleton.FocusTo(current.GetObservationPoint());
        }

        /// <summary>
        /// 镜头回到项目记录的场景中心视角
        /// </summary>
        public static void FocusToScreenCenter()
        {
            // Falls back to a new ViewInfo's center when there is no project, editor module or
            // view info.
            var center = ProjectManagerUtility.Current?.EditorModule?.viewInfo?.SceneCenter ?? new ViewInfo().SceneCenter;
            CameraView.Singleton.FocusTo(center);
        }

        /// <summary>
        /// 把选中的画布移到当前视角的正前方（可撤销）
        /// </summary>
        public static void TryAlignCanvasToCurrentView()
        {
            var canvas = Editor?.Data?.CurrentSelectedCanvas;
            if (!canvas || !canvas.CanInterrupt)
                return;
            var history = Editor.UndoSystem;
            // The transform recording covers both the move and Flush, and the outer record groups
            // them into one history entry.
            history.BeginRecord();
            history.BeginRecordTransform(canvas.transform);
            canvas.AlignToCurrentView();
            canvas.Flush();
            history.EndRecordTransform(canvas.transform);
            history.EndRecord();
        }
    }
}
