/*
 * Turns clicks and rectangle drags in the editor area into selection changes stored in
 * VisionEditorData, and runs cancel callbacks on the item being dropped. Run, called each frame,
 * clears everything in runtime-editor mode; otherwise, when cancelling is allowed, it handles
 * click-to-cancel and rectangle selection. ManaulSelect stamps the current frame count, and the
 * move tool stamps it through UpdateSelect. The click-cancel check skips any frame already
 * stamped, so a click that selects or drags does not also clear the selection. Modifier keys
 * choose between replacing, appending and toggling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vision.Module;


namespace Vision.Editor
{
    public class VisionSelecter : IVisionSelecter
    {
        VisionEditorData Data
        {
            get
            {
                return VisionApp.Editor.Data;
            }
        }

        public Action<MonoVisionItem> OnItemSelected;
        public Action<MonoVisionItem> OnItemCancelSelect;
        public Action<MonoVisionText> OnTextSelected;
        public Action<MonoVisionText> OnTextCancelSelect;
        public Action<MonoVisionImage> OnImageSelected;
        public Action<MonoVisionImage> OnImageCancelSelect;
        public VisionSelecter()
        {
            // The item and text callbacks start as no-op or input-disabling lambdas, so they are
            // not null by default. The image callbacks start null, which the ?.Invoke calls allow.
            OnItemCancelSelect = new Action<MonoVisionItem>((MonoVisionItem item) => { });
            OnItemSelected = new Action<MonoVisionItem>((MonoVisionItem item) => { });

            OnTextCancelSelect = new Action<MonoVisionText>((MonoVisionText txt) =>
            {
                txt.DisableInput();
            });
            OnTextSelected = new Action<MonoVisionText>((MonoVisionText txt) =>
            {
            });
        }

        public bool IsMutipleSelected
        {
            get
            {
                return Data.MultipleSelect;
            }
        }


        public void Run()
        {

            // In runtime-editor mode any selection is dropped every frame and no other selection
            // logic runs.
            if (VisionApp.isRuntimeEditor)
            {
                if (VisionApp.Editor.Data.CurrentSelect)
                {
                    ManaulCancelSelect();
                }
                return;
            }
            if (!VisionApp.Cancelable) return;

            ActionForClickCancelSelect();
            ActionForDragRectSelect();
        }

        void ActionForClickCancelSelect()
        {
            if (CanClickCancelClick())
                ManaulCancelSelect();
        }

        /// <summary>
        /// All five conditions must hold: a click, no selection stamped this frame, no hover over
        /// the font list or the floating text panel, and the pointer inside the editor area.
        /// </summary>
        private bool CanClickCancelClick()
        {
            if (!UserInputUtility.Click)
                return false;
            if (ManaulSelectFrameCount == Time.frameCount)
                return false;
            if (VisionFontSelection.IsHovered)
                return false;
            if (TextPropertiesPanelFloatHub.IsHovered)
                return false;
            if (!VisionApp.MouseInEditorArea)
                return false;
            return true;
        }

        public MonoVisionItem item
        {
            get
            {
                return Data.CurrentSelect;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Returns the live list held by the editor data, so changing it changes the selection; the
        /// setter throws.
        /// </summary>
        public List<MonoVisionItem> Items
        {
            get
            {
                return Data.SelectedItems;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Button that ends a drag selection; it is only ever set to 0 here.
        /// </summary>
        int m_DragDownKey;
        internal void SetClickButton(int v)
        {

        }

        bool EndDragSelection()
        {
            return UserInputUtility.GetUp(m_DragDownKey);
        }
        bool BegainDragSelection()
        {
            // A drag starts only on a left press while the cursor is in its draw-rectangle style.
            if (UserInputUtility.GetDown(0) && CustomCursor.Current == CursorType.DrawRectangle)
            {
                if (!DrawRectangle)
                    m_DragDownKey = 0;
                return true;
            }
            return false;
        }
        bool DragSelection()
        {
            return UserInputUtility.Get(m_DragDownKey) && DrawRectangle;
        }

        Vector2 RectangleStartPosition;
        Vector2 RectangleEndPosition;
        bool DrawRectangle;
        internal void ActionForDragRectSelect()
        {
            // The release frame is handled first: a real drag selects the items inside the
            // rectangle, while a plain click only hides it.
            if (EndDragSelection())
            {
                if (!UserInputUtility.Click)
                {
                    var selection = SelectionRectangle.singleton.SetOff();
                    if (selection != null)
                    {
                        // An empty result is skipped, since SetSelect builds the bounding box from
                        // the first element.
                        if (selection.Length > 0)
                        {
                            ManaulSelect(selection);
                        }
                    }
                }
                else
                {
                    SelectionRectangle.singleton.SetOff();
                }
            }

            else
            {
                // Presses and drags outside the editor area neither start nor update the
                // rectangle.
                if (!VisionApp.MouseInEditorArea)
                    return;

                if (BegainDragSelection())
                {
                    RectangleStartPosition = UserInputUtility.MousePositionv2;
                    DrawRectangle = true;

                    SelectionRectangle.singleton.SetOn();
                }

                if (DragSelection())
                {
                    RectangleEndPosition = UserInputUtility.MousePositionv2;
                }
                else
                {
                    DrawRectangle = false;
                }

                if (!DrawRectangle)
                {
                    return;
                }

                // Size is the absolute extent, so dragging up or left works the same as dragging
                // down or right.
                var size = RectangleEndPosition - RectangleStartPosition;
                size.x = Mathf.Abs(size.x);
                size.y = Mathf.Abs(size.y);

                // The location is the center relative to the screen center. Example: on a
                // 1920x1080 screen, a drag from (100,100) to (300,200) gives ((400-1920)/2,
                // (300-1080)/2) = (-760,-390) and a size of (200,100).
                var location = (RectangleEndPosition + RectangleStartPosition
                - new Vector2(Screen.width, Screen.height)) / 2;

                SelectionRectangle.singleton?.SetSize(size);
                SelectionRectangle.singleton?.SetLocation(location);
            }
        }

        void ActionForClickSelect()
        {

            if (UserInputUtility.Click)
            {
                if (VisionSelectionOutlineMenu.MouseHover)
                {
                    return;
                }

                var res = Vision2DEditorRaycaster.ManualDetetive();
                if (res.Count > 0)
                {


                    if (!UserInputUtility.Shift)
                    {
                        var mvi = res[0];
                        ManaulSelect(mvi);
                    }
                    else
                    {

                        var mvi = res[0];
                        if (!mvi)
                            return;
                        if (mvi is MonoVisionCanvas)
                            return;
                        var list = new List<MonoVisionItem>();
                        list.AddRange(Items);
                        if (list.Contains(mvi))
                        {
                            list.Remove(mvi);
                        }
                        else
                        {
                            list.Add(mvi);
                        }
                        ManaulSelect(list.ToArray());
                    }
                }
                else
                {
                    if (VisionApp.MouseInEditorArea)
                    {
                        ManaulCancelSelect();
                    }
                }
            }

        }

        internal void ManaulSelect(MonoVisionItem[] mvis)
        {
            if (EditorPanel<Evravel.ColorPicker>.instance.isOn)
                return;
            if (VisionApp.isRuntimeEditor)
                return;
            // A non-null array first runs the cancel callbacks on the old current item, then
            // replaces the list.
            if (mvis !=null)
            {
                ManaulCancelSelect();
                Data.SetSelect(mvis);
            }
        }

        /// <summary>
        /// obj is ignored; the call only stamps the frame so that click-cancel skips it.
        /// </summary>
        internal void UpdateSelect(object obj = null)
        {
            ManaulSelectFrameCount = Time.frameCount;
        }

        internal void ManaulSelect(MonoVisionItem mvi)
        {

            if (EditorPanel<Evravel.ColorPicker>.instance.isOn)
                return;
            // A canvas loses to anything already stamped this frame, so an item or drag handled
            // earlier keeps the click instead of the canvas beneath it.
            if (mvi is MonoVisionCanvas && ManaulSelectFrameCount == Time.frameCount)
                return;
            ManaulSelectFrameCount = Time.frameCount;

            // Shift appends, Ctrl toggles, and otherwise the selection is replaced.
            if (UserInputUtility.Shift)
            {

                AppendSelect(mvi);
            }
            else if (UserInputUtility.Ctrl)
            {
                penSelect(mvi);
            }
            else
            {
                singltSelect(mvi);
            }
        }

        void AppendSelect(MonoVisionItem mvi)
        {
            if (VisionApp.isRuntimeEditor)
                return;
            // Canvases never join a multiple selection through append or toggle.
            if (mvi is MonoVisionCanvas)
                return;
            Data.TryAddSelect(mvi);
        }

        void penSelect(MonoVisionItem mvi)
        {
            if (VisionApp.isRuntimeEditor)
                return;
            if (mvi is MonoVisionCanvas)
                return;

            if (VisionApp.Editor.SelectedObjectsContainsObject(mvi))
            {
                Data.TryRemoveSelect(mvi);
            }
            else
            {
                Data.TryAddSelect(mvi);
            }
        }

        void singltSelect(MonoVisionItem mvi)
        {
            ManaulCancelSelect();


            if (VisionApp.isRuntimeEditor)
            {
                return;
            }

            // After the cancel, CurrentSelect is normally null. It still equals mvi when the
            // cancel kept the text under the pointer, and then that text stays selected without a
            // second panel notification.
            if (mvi && !mvi.Equals(Data.CurrentSelect))
            {
                Data.SetSelect(mvi);
            }

            if (mvi is MonoVisionCanvas)
            {
                Data.CurrentSelectedCanvas = mvi as MonoVisionCanvas;
            }
            else if (mvi)
            {
                // Tracks the canvas that owns the selection; for a non-canvas item this is its
                // direct parent's MonoVisionCanvas, which may be null.
                Data.CurrentSelectedCanvas = mvi.transform.parent.GetComponent<MonoVisionCanvas>();
            }

            // item reads the current selection rather than mvi, so the callback gets null if
            // nothing ended up selected.
            OnSelect(item);

        }

        internal void ManaulCancelSelect()
        {
            if (EditorPanel<Evravel.ColorPicker>.instance.isOn)
                return;
            // If the topmost item under the pointer is the current text, the method returns before
            // clearing, so the selection stays.
            if (Data.CurrentSelect && Data.CurrentSelect is MonoVisionText)
            {

                //以下处理为：文字内编辑文本
                //情况下，一次鼠标按下取消选择的问题。
                var vis = Vision2DEditorRaycaster.ManualDetetive();
                if (vis.Count > 0)
                {
                    if (vis[0].Equals(Data.CurrentSelect))
                    {
                        return;
                    }
                }
            }

            // Callbacks run only for the first selected item, and before the clear, because
            // OnCancelSelect reads item to choose the text and image callbacks.
            if (Data.CurrentSelect)
                OnCancelSelect(Data.CurrentSelect);
            Data.SelectedItems.Clear();
        }

        void OnSelect(MonoVisionItem mvi)
        {
            OnItemSelected?.Invoke(mvi);
        }

        void OnCancelSelect(MonoVisionItem mvi)
        {
            mvi.Flush();

            if (item is MonoVisionText)
            {
                OnTextCancelSelect?.Invoke(mvi as MonoVisionText);
            }

            if (item is MonoVisionImage)
            {
                OnImageCancelSelect?.Invoke(mvi as MonoVisionImage);
            }
            OnItemCancelSelect?.Invoke(mvi);
        }

        /// <summary>
        /// Frame number of the last ManaulSelect or UpdateSelect call.
        /// </summary>
        public int ManaulSelectFrameCount { get; private set; }
    }
}
