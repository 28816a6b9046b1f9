/*
 * Moves the selected item or items when the user drags with the left mouse button, and records
 * each drag as one history entry. Run stops on an empty selection, on text editing or when a
 * command key is down, then takes either the multiple or the single path. Both paths save the
 * raycast hit point and the starting positions on the press. While the button is held they set
 * each position to its start plus the hit-point offset, and on release they close the record. A
 * selected canvas is not moved; it only raises HandlingCanvas when it can be interrupted.
 */
using System.Collections.Generic;
using UnityEngine;
using Vision.Module;

namespace Vision.Editor
{
    public class MoveTool : HandleTools
    {
        public static bool HandlingCanvas = false;
        /// <summary>
        /// Starting world position of each selected item, saved on the press. Positions are rebuilt
        /// from these each frame, so per-frame rounding does not build up.
        /// </summary>
        Dictionary<MonoVisionItem, Vector3> paris;
        VisionEditorData Data
        {
            get
            {
                return VisionEditorUtility.Editor.Data;
            }
        }
        public void Run()
        {
            if (!Data.CurrentSelect)
                return;

            if (Data.CurrentSelect is MonoVisionText && MonoVisionText.AnyTextEditing)
                return;

            if (UserInputUtility.AnyCmd)
                return;

            if (VisionApp.Selecter.IsMutipleSelected)
            {
                ActionForMutipleSelection();
                return;
            }

            ActionForSingleSelection();
        }

        private void ActionForMutipleSelection()
        {
            if (UserInputUtility.GetDown(0))
            {
                // All item transforms and the bounding rectangle go into one history record, so a
                // single undo restores the whole group.
                paris = new Dictionary<MonoVisionItem, Vector3>();

                downPoint = VisionEditorUtility.Caster.HitPoint;

                var selections = Data.SelectedItems.ToArray();

                for (int i = 0; i < selections.Length; i++)
                {
                    paris.Add(selections[i], selections[i].transform.position);
                }
                point = Data.MultipleSelectFakeRectangle.transform.position;
                VisionApp.History.BeginRecord();
                foreach (var item in paris)
                {
                    VisionApp.History.BeginRecordTransform(item.Key.transform);
                }
                VisionApp.History.BeginRecordTransform(Data.MultipleSelectFakeRectangle.transform);
                isRecording = true;
            }

            // The paris null check covers a held button whose press this path never handled.
            if (UserInputUtility.Get(0) && isRecording && paris != null)
            {

                // Stamping the frame here keeps the selecter's click-to-cancel from clearing the
                // selection on the same frame.
                VisionApp.Selecter.UpdateSelect();

                // Example: pressed at hit point (1,1,0) and now at (3,2,0), the offset is (2,1,0),
                // so an item that started at (5,5,0) is placed at (7,6,0).
                var offset = VisionEditorUtility.Caster.HitPoint - downPoint;

                foreach (var item in paris)
                {
                    item.Key.transform.position = item.Value + offset;
                }

                // The invisible bounding rectangle moves with the items so it keeps enclosing
                // them.
                Data.MultipleSelectFakeRectangle.transform.position = point + offset;
            }

            // Release closes every transform record opened on the press before EndRecord, and
            // clears isRecording so the next press starts fresh.
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect();
                if (isRecording)
                {
                    foreach (var item in paris)
                    {
                        VisionApp.History.EndRecordTransform(item.Key.transform);
                    }
                    VisionApp.History.EndRecordTransform(Data.MultipleSelectFakeRectangle.transform);
                    VisionApp.History.EndRecord();
                    isRecording = false;
                }

            }
        }
        void ActionForSingleSelection()
        {
            VisionApp.Selecter.SetClickButton(1);

            // Reset on each pass; only the canvas branch below can set it again.
            HandlingCanvas = false;

            // A canvas is never translated here; it only stamps the selection frame and may set
            // HandlingCanvas.
            if (Data.CurrentSelect is MonoVisionCanvas)
            {
                VisionApp.Selecter.SetClickButton(0);
                var can = Data.CurrentSelect as MonoVisionCanvas;

                HandleCanvasAsLockMod(can);
                return;
            }

            if (UserInputUtility.GetDown(0))
            {



                downPoint = VisionEditorUtility.Caster.HitPoint;
                point = VisionEditorUtility.Editor.Data.CurrentSelect.transform.position;

                VisionApp.History.BeginRecord();
                VisionApp.History.BeginRecordTransform(VisionEditorUtility.Editor.Data.CurrentSelect.transform);

                isRecording = true;
            }

            if (UserInputUtility.Get(0) && isRecording)
            {
                // The position comes straight from the press snapshot: the start position plus the
                // total hit-point travel since the press.
                VisionEditorUtility.Editor.Data.CurrentSelect.transform.position = point +
                     VisionEditorUtility.Caster.HitPoint - downPoint;
            }

            // UpdateSelect runs on every release, even when nothing was recorded, and stamps the
            // frame so the selecter's click-cancel check for this frame returns false.
            if (UserInputUtility.GetUp(0))
            {
                VisionApp.Selecter.UpdateSelect();
                if (isRecording)
                {
                    VisionApp.History.EndRecordTransform(VisionEditorUtility.Editor.Data.CurrentSelect.transform);
                    VisionApp.History.EndRecord();
                    isRecording = false;
                }

            }
        }

        private void HandleCanvasAsLockMod(MonoVisionCanvas can)
        {
            VisionApp.Selecter.UpdateSelect();
            if (can.CanInterrupt)
            {
                HandlingCanvas = true;
            }
        }

        bool DrawRectangle;

        Vector2 RectangleStartPosition;
        Vector2 RectangleEndPosition;

        private void DrawRectSelection(int mousebutton = 0)
        {

            if (UserInputUtility.GetDown(mousebutton))
            {
                RectangleStartPosition = UserInputUtility.MousePositionv2;
                DrawRectangle = true;

                SelectionRectangle.singleton.SetOn();
            }

            if (UserInputUtility.Get(mousebutton) && DrawRectangle)
            {
                RectangleEndPosition = UserInputUtility.MousePositionv2;
            }
            else
            {
                DrawRectangle = false;
            }

            if (UserInputUtility.GetUp(mousebutton))
            {
                if (!UserInputUtility.Click)
                {
                    var selection = SelectionRectangle.singleton.SetOff();
                    if (selection != null)
                    {
                        if (selection.Length > 0)
                        {
                            VisionApp.Selecter.ManaulSelect(selection);
                        }
                    }
                }
                else
                {
                    SelectionRectangle.singleton.SetOff();
                }

                return;
            }

            var size = RectangleEndPosition - RectangleStartPosition;
            size.x = Mathf.Abs(size.x);
            size.y = Mathf.Abs(size.y);

            var location = (RectangleEndPosition + RectangleStartPosition
            - new Vector2(Screen.width, Screen.height)) / 2;

            SelectionRectangle.singleton.SetSize(size);
            SelectionRectangle.singleton.SetLocation(location);
        }
    }
}
