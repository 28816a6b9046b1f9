/*
 * Turns left-button drags on a selection's resize handles into size changes that are recorded in
 * the editor history. Each frame, Run picks one of two paths. With several items selected, the
 * press moves them under the shared multi-select rectangle and snapshots their rect values, and
 * every held frame rescales them and the rectangle by one ratio. With one item, the press fixes a
 * pivot and a start point, and each held frame passes the start and current offsets to the item's
 * own ForceSizeScale, or drags a canvas instead. Release moves the items back and closes the
 * history group.
 */
using CalraRio;
using UnityEngine;
using System.Collections.Generic;

namespace Vision.Editor
{
    /// <summary>
    /// <see cref="ResizeTool"/>负责处理拖动MVI物体轮廓9宫格上的白色接口后产生改变其尺寸的操作行为
    /// </summary>
    public class ResizeTool : HandleTools
    {
        Vector2 rectPoint;
        Vector3 endpoint;
        /// <summary>
        /// Item captured on press in single selection; the held and release steps keep using it
        /// until the next press.
        /// </summary>
        private Module.MonoVisionItem mvi;

        /// <summary>
        /// Offset from the multi-select rectangle's position to the press point; its length is the
        /// base the scale ratio is measured against.
        /// </summary>
        Vector3 from;
        private Module.MonoVisionItem[] SelectDatas;
        /// <summary>
        /// Per-item snapshot taken on press, so each frame's ratio is applied to the press-time
        /// values instead of compounding frame by frame.
        /// </summary>
        private Dictionary<Module.MonoVisionItem, RectData> Datas;
        /// <summary>
        /// Rectangle size at press, rescaled by the same ratio as the items so the outline keeps
        /// enclosing them.
        /// </summary>
        private Vector2 fakeRectangleSize;

        /// <summary>
        /// Set only by HandleCanvas; it tells the single-selection release step that a canvas move
        /// opened a history group that must be closed.
        /// </summary>
        bool Special_isRecording = false;

        /// <summary>
        /// 得到MVI轮廓9宫格上的白色接口后产生改变其尺寸的操作
        /// </summary>
        public void Run()
        {
            if (VisionApp.Selecter.IsMutipleSelected)
            {
                ActionForMultipleSeletion();
                return;
            }
            ActionForSingleSelection();
        }
        void ActionForMultipleSeletion()
        {
            if (UserInputUtility.GetDown(0))
            {
                SelectDatas = VisionApp.Editor.Data.SelectedItems.ToArray();
                Datas = new Dictionary<Module.MonoVisionItem, RectData>();
                //在此处理多选录制
                VisionApp.History.BeginRecord();
                VisionApp.History.BeginRecordTransform(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);
                fakeRectangleSize = VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.sizeDelta;
                // Each item is reparented before it is snapshotted, so the stored anchored
                // positions are relative to the rectangle and scaling them also scales the spacing
                // around its center.
                foreach (Module.MonoVisionItem item in SelectDatas)
                {
                    RecordValue(item);
                    item.transform.SetParent(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);
                    Datas.Add(item, RectData.FromTransform(item.transform));
                }
                downPoint = VisionEditorUtility.Caster.HitPoint;
                // downPoint and isRecording are base-class fields; isRecording lets the release
                // step close the history group only when a press opened it.
                isRecording = true;
                from = downPoint - VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.position;
            }
            if (UserInputUtility.Get(0))
            {
                // Projects the current offset from the rectangle onto the press direction and
                // divides by the press distance: a press 100 units out, dragged to 150 along that
                // line, gives 1.5; sideways motion does not change the ratio.
                float ratio = Vector3.Dot(VisionEditorUtility.Caster.HitPoint - VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.position, from.normalized) / from.magnitude; //计算缩放比例
                // The projection turns negative once the cursor crosses the center, so the clamp
                // keeps sizes positive and bounded.
                ratio = Mathf.Clamp(ratio, 0.01f, 1000);
                foreach (var item in Datas)
                {
                    ApplyDatasVith(item.Key, item.Value, ratio);
                }
                VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.sizeDelta = fakeRectangleSize * ratio;
            }
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect(null);
                if (isRecording)
                {
                    // Items return to the rectangle's own parent, not to whatever parent each had
                    // before the press.
                    Transform oriParent = VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.parent;
                    for (int i = 0; i < SelectDatas.Length; i++)
                    {
                        SelectDatas[i].transform.SetParent(oriParent);
                        EndRecordValue(SelectDatas[i]);

                    }
                    VisionApp.History.EndRecordTransform(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);
                    VisionApp.History.EndRecord();
                    isRecording = false;
                }

                Datas.Clear();
            }
        }
        /// <summary>
        /// Sets size and anchored position to the snapshot times ratio; text also scales its font
        /// size so the glyphs grow with the box, and any other item type is only logged and keeps
        /// its current rect.
        /// </summary>
        void ApplyDatasVith(Module.MonoVisionItem key, RectData value,float ratio)
        {
            if (key is MonoVisionImage|| key is MonoVisionSVG||key is MonoVisionVideo)
            {
                key.Rect.sizeDelta = value.SizeDelta * ratio;         
                key.Rect.anchoredPosition = value.AnchorPosition * ratio;
              
            }
            else if(key is MonoVisionText)
            {
                key.Rect.sizeDelta = value.SizeDelta * ratio;
                (key as MonoVisionText).txtComponent.fontSize = value.fontSize * ratio;
                key.Rect.anchoredPosition = value.AnchorPosition * ratio;
            }
            else
            {
                Debug.Log(key + " 不合适多重缩放");
            }
        }
        void RecordValue(Module.MonoVisionItem mvi)
        {
        }
        void EndRecordValue(Module.MonoVisionItem mvi)
        {
        }
        void ActionForSingleSelection()
        {
            if (UserInputUtility.GetDown(0))
            {
                mvi = VisionEditorUtility.Editor.Data.CurrentSelect;
                // With nothing selected, mvi stays falsy and the held step does nothing for this
                // drag.
                if (!mvi) return;
                downPoint = VisionEditorUtility.Caster.HitPoint;
                // Pivot for the drag: the offsets from this point to the press and current hit
                // points are what ForceSizeScale receives.
                point = VisionEditorUtility.Editor.Data.CurrentSelect.transform.position;
                (mvi as MonoVisionImage)?.BeginRecord();
                (mvi as MonoVisionText)?.BeginRecord();
                (mvi as MonoVisionVideo)?.BeginRecord();
                (mvi as MonoVisionSVG)?.BeginRecord();
            }
            if (mvi && UserInputUtility.Get(0))
            {
                endpoint = VisionEditorUtility.Caster.HitPoint;

                // The Center handle does not resize; only the other axes reach HandleMvi.
                if (EditorTools.OperateAxis != OperateAxis.Center)
                {
                    HandleMvi(mvi);
                }
            }
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect(null);
                // This group is open only when HandleCanvas started a canvas move.
                if (Special_isRecording)
                {
                    VisionApp.History.EndRecordTransform(mvi.transform);
                    VisionApp.History.EndRecord();
                    Special_isRecording = false;
                }
            }
        }
        /// <summary>
        /// Images, SVGs and videos share one path; text goes to its own ForceSizeScale; any other
        /// non-canvas type is ignored.
        /// </summary>
        void HandleMvi(Module.MonoVisionItem mvi)
        {
            if (mvi is MonoVisionImage || mvi is MonoVisionSVG|| mvi is MonoVisionVideo)
            {
                HandleImage(mvi);
            }
            else if (mvi is MonoVisionText)
            {
                HandleText(mvi as MonoVisionText);
            }
            else if (mvi is MonoVisionCanvas)
            {
                HandleCanvas(mvi as MonoVisionCanvas);
            }
        }

        /// <summary>
        /// Canvases are moved, not resized, and a canvas whose CanInterrupt is false is left alone.
        /// </summary>
        void HandleCanvas(MonoVisionCanvas can)
        {
            if (can == null || !can.CanInterrupt) return;
            // The history group opens here only when this call falls on the press frame itself.
            if (UserInputUtility.GetDown(0))
            {
                downPoint = VisionEditorUtility.Caster.HitPoint;
                point = can.transform.position;

                VisionApp.History.BeginRecord();
                VisionApp.History.BeginRecordTransform(can.transform);
                Special_isRecording = true;
            }
            if (UserInputUtility.Get(0))
            {
                // Press-time position plus the hit point's travel: point (5,0,0), press (10,0,0)
                // and hit (12,3,0) give (7,3,0).
                can.transform.position = point + VisionEditorUtility.Caster.HitPoint - downPoint;
            }
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect(null);
                if (Special_isRecording)
                {
                    VisionApp.History.EndRecordTransform(can.transform);
                    VisionApp.History.EndRecord();
                    Special_isRecording = false;
                }
            }
        }
        void HandleText(MonoVisionText mvt)
        {
            if (!mvt) return;

            // Example: pivot (0,0,0), press (10,0,0) and current (20,0,0) give from (10,0,0) and
            // to (20,0,0), which the item scales from together with the active axis.
            Vector3 from = downPoint - point;
            Vector3 to = endpoint - point;
            mvt.ForceSizeScale(from, to, EditorTools.OperateAxis);
        }

        void HandleImage(Module.MonoVisionItem mvi)
        {
            if (!mvi) return;

            Vector3 from = downPoint - point;
            Vector3 to = endpoint - point;
            mvi.ForceSizeScale(from, to, EditorTools.OperateAxis);
        }

        /// <summary>
        /// Press-time rect values of one item, taken in the rectangle's space.
        /// </summary>
        private struct RectData
        {
            public Vector2 AnchorPosition;
            public Vector2 SizeDelta;
            public float fontSize;

            public static RectData FromTransform(Transform transform)
            {
                RectTransform Rect = transform as RectTransform;
                // A transform that is not a RectTransform yields a zeroed struct.
                if (!Rect) return default(RectData);
                RectData rd = new RectData()
                {
                    SizeDelta = Rect.sizeDelta,
                    AnchorPosition = Rect.anchoredPosition
                };
                MonoVisionText mvt = transform.GetComponent<MonoVisionText>();
                // fontSize stays 0 for items without a text component.
                if (mvt) rd.fontSize = mvt.txtComponent.fontSize;
                return rd;
            }
        }

    }
}
