/*
 * Routes each frame's mouse input in the 2D editor to one of three transform tools. Run first
 * works out the operation type and axis from what the pointer hovers over, and keeps them fixed
 * while the left button is held. It then updates the cursor and dispatches to the move, rotate or
 * resize tool. Alt or Ctrl, a press that began outside the editor area, or a blocked 2D editor
 * each stop the dispatch. The type and axis are static, so every instance shares them.
 */
using UnityEngine;
using Vision.Module;

namespace Vision.Editor
{
    public class EditorTools
    {
        public static OperateType OperateType { get; set; }
        public static OperateAxis OperateAxis { get; set; }

        public readonly MoveTool MoveTool = new MoveTool();
        public readonly RotateTool RotateTool = new RotateTool();
        public readonly ResizeTool ResizeTool = new ResizeTool();

        /// <summary>
        /// True from a tool's mouse-down until its mouse-up, while that tool holds an open history
        /// record.
        /// </summary>
        public bool Handling
        {
            get
            {
                return MoveTool.isRecording || RotateTool.isRecording || ResizeTool.isRecording;
            }
        }

        bool downInEditArea;
        public void Run()
        {


            // With a modifier held, the cursor shows no operation and the type is not
            // recalculated, so no tool reacts.
            if (UserInputUtility.Alt || UserInputUtility.Ctrl)
            {
                VisionCursor.Operate = OperateType.Null;
                VisionCursor.Axis = OperateAxis.Center;
                return;
            }
            CulculateOperateType();

            // Set on the press frame so that a drag starting outside the editor area is ignored
            // for as long as the button stays down.
            if (UserInputUtility.GetDown(0))
            {
                downInEditArea = VisionApp.MouseInEditorArea;
            }

            if (UserInputUtility.Get(0) && !downInEditArea)
            {
                return;
            }

            updateCursorStyle();
            if (VisionApp.Block2DEditor)
                return;

            switch (OperateType)
            {
                case OperateType.Null:
                    break;
                case OperateType.Translate:
                    MoveTool.Run();
                    break;
                case OperateType.Ratate:
                    RotateTool.Run();
                    break;
                case OperateType.Resize:
                    ResizeTool.Run();
                    break;
                default:
                    break;
            }
        }

        private void updateCursorStyle()
        {
            if (!VisionApp.Editor.Data.CurrentSelect)
            {
                VisionCursor.Operate = OperateType.Null;
                VisionCursor.Axis = OperateAxis.Center;
                return;
            }
            VisionCursor.Operate = OperateType;
            VisionCursor.Axis = OperateAxis;

        }

        private void CulculateOperateType()
        {
            if (!Vision2DEditorDisplayer.Drawable)
            {
                OperateType = OperateType.Null;
                return;
            }
            // While the button is held the type keeps its earlier value, so a drag keeps its
            // operation even if the pointer leaves the handle. The axis is refreshed only on a
            // frame where both Get and GetDown report true.
            if (UserInputUtility.Get(0))
            {
                if (UserInputUtility.GetDown(0))
                {
                    OperateAxis = VisionOperateTagreporter.operateAxis;
                }
                return;
            }

            if (UserInputUtility.GetUp(0))
            {
                return;
            }


            OperateAxis = VisionOperateTagreporter.operateAxis;
            OperateType = VisionOperateTagreporter.operateType;

            // When the reporter gives no type and MouseStay is set, Translate becomes the default.
            if (OperateType == OperateType.Null)
            {
                if (Vision2DEditorDisplayer.MouseStay)
                {
                    OperateType = OperateType.Translate;
                }
                else
                {
                    OperateType = OperateType.Null;
                }

            }
        }
    }
}
