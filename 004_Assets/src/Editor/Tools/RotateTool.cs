/*
 * Turns left-button drags into rotations about the local z axis, recorded in the editor history.
 * With several items selected, they are reparented under the shared multi-select rectangle and
 * that rectangle is rotated; with one, the current selection turns about its own position. Each
 * held frame resets the rotation to its press value and then applies the signed angle between the
 * press and current offsets from the pivot, so the turn is absolute rather than accumulated.
 * Release restores parents and closes the history group.
 */
using CalraRio;
using UnityEngine;

namespace Vision.Editor
{
    /// <summary>
    /// <see cref="RotateTool"/>负责处理拖动MVI物体后进行旋转操作
    /// </summary>
    public class RotateTool : HandleTools
    {
        private Module.MonoVisionItem[] SelectDatas;
       
        public void Run()
        {
            // Without a current selection nothing happens, even when several items are selected.
            if(!VisionEditorUtility.Editor.Data.CurrentSelect)
            {
                return;
            }
            if (VisionApp.Selecter.IsMutipleSelected)
            {
                ActionForMultipleSelection();
                return;
            }
            ActionForSingleSelection();
        }
        void ActionForMultipleSelection()
        {
            if (UserInputUtility.GetDown(0))
            {
                SelectDatas = VisionApp.Editor.Data.SelectedItems.ToArray();
                //在此处理多选录制
                VisionApp.History.BeginRecord();
                VisionApp.History.BeginRecordTransform(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);
                for (int i = 0; i < SelectDatas.Length; i++)
                {
                    // Each item is recorded before it is reparented and ended after it is moved
                    // back, so both snapshots are taken under its original parent.
                    VisionApp.History.BeginRecordTransform(SelectDatas[i].transform);
                    SelectDatas[i].transform.SetParent(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);                 
                }
                // Rectangle rotation at press; each held frame starts again from this value.
                OriginLocalEulerangles = VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.localEulerAngles;
                downPoint = VisionEditorUtility.Caster.HitPoint;
                isRecording = true;
            }
            if (UserInputUtility.Get(0))
            {
                Vector3 capoint = downPoint - VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.position;
                Vector3 currpoint = VisionEditorUtility.Caster.HitPoint - VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.position;

                // The cross product of the press and current offsets points along or against the
                // view axis, depending on which way the cursor has turned.
                Vector3 direction = Vector3.Cross(capoint, currpoint).normalized;
                

                // True when the turn points along the rectangle's forward axis, making the
                // rotation positive; collinear offsets give a zero cross product, so the check
                // fails and the angle (0 or 180) is applied negatively.
                bool bodan = Compare(direction, VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.forward);
                VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.localEulerAngles = OriginLocalEulerangles;
                // Vector3.Angle is unsigned (0 to 180), so the sign picks the direction: press
                // offset (1,0,0) and current (0,1,0) give cross (0,0,1), and with forward (0,0,1)
                // the rectangle turns +90 degrees about its local z.
                VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.Rotate((bodan ? 1 : -1) * Vector3.forward * Vector3.Angle(capoint, currpoint));
            }
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect(null);
                if (isRecording)
                {
                    // Items return to the rectangle's parent, not to whatever parent each had
                    // before the press.
                    Transform oriParent = VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle.parent;
                    for (int i = 0; i < SelectDatas.Length; i++)
                    {
                        SelectDatas[i].transform.SetParent(oriParent);
                        VisionApp.History.EndRecordTransform(SelectDatas[i].transform);
                    }
                    VisionApp.History.EndRecordTransform(VisionEditorUtility.Editor.Data.MultipleSelectFakeRectangle);
                    VisionApp.History.EndRecord();
                    isRecording = false;
                }
            }
        }
        /// <summary>
        /// Same scheme as the multiple path, applied directly to the current selection with its own
        /// position as the pivot.
        /// </summary>
        void ActionForSingleSelection()
        {
            if (UserInputUtility.GetDown(0))
            {    
                OriginLocalEulerangles = VisionEditorUtility.Editor.Data.CurrentSelect.transform.localEulerAngles;
                downPoint = VisionEditorUtility.Caster.HitPoint;
                VisionApp.History.BeginRecord();
                VisionApp.History.BeginRecordTransform(VisionEditorUtility.Editor.Data.CurrentSelect.transform);
                isRecording = true;


            }
            if (UserInputUtility.Get(0))
            {
                Vector3 capoint = downPoint - VisionEditorUtility.Editor.Data.CurrentSelect.transform.position;
                Vector3 currpoint = VisionEditorUtility.Caster.HitPoint - VisionEditorUtility.Editor.Data.CurrentSelect.transform.position;

                Vector3 direction = Vector3.Cross(capoint, currpoint).normalized;
                
                bool bodan = Compare(direction, VisionEditorUtility.Editor.Data.CurrentSelect.transform.forward);
                VisionEditorUtility.Editor.Data.CurrentSelect.transform.localEulerAngles = OriginLocalEulerangles;
                VisionEditorUtility.Editor.Data.CurrentSelect.transform.Rotate((bodan ? 1 : -1) * Vector3.forward * Vector3.Angle(capoint, currpoint));
            }
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect(null);
                if(isRecording)
                {
                    VisionApp.History.EndRecordTransform(VisionEditorUtility.Editor.Data.CurrentSelect.transform);
                    VisionApp.History.EndRecord();
                    isRecording = false;
                }
            }
        }
        bool Compare(Vector3 a, Vector3 b)
        {
            // The 0.999 threshold accepts only near-exact alignment of the two unit vectors.
            return Vector3.Dot(a, b) > 0.999f;
        }
        /// <summary>
        /// Signed angle in degrees from vector1 to vector2, taken as atan2 of the 2D cross and dot
        /// products and ranging from -180 to 180: (1,0) to (0,1) gives sin 1, cos 0 and 90, and the
        /// reverse gives -90.
        /// </summary>
        public static double AngleBetween(Vector2 vector1, Vector2 vector2)
        {
            double sin = vector1.x * vector2.y - vector2.x * vector1.y;
            double cos = vector1.x * vector2.x + vector1.y * vector2.y;
            return Mathf.Atan2((float)sin, (float)cos) * 360 / (2 * Mathf.PI);
        }
    }
}
