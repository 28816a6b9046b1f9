/*
 * Runs the scene editor that places canvases holding text, image and SVG items, and turns that
 * scene into project data. Each frame, `Run` handles keyboard shortcuts, then the editor tools,
 * then double-click text creation. The `Build*`, `Create*` and `Import*` methods all need a
 * selected canvas. Each parents a newly built item to that canvas, places it at the raycast hit or
 * the canvas centre, registers it for undo and flushes it again later. `Flush` rebuilds
 * `ProjectManagerUtility.Current.Data` from the scene, and both save paths call it before writing.
 * Copy, cut and paste share one clipboard held in `Copies`, `markAsCuts` and `isObjectsCut`, while
 * skybox and ground state is kept in fixed files under the `.fsv~` folder.
 */
using CalraRio.Unity;
using CalraRio.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Vision.Assets;
using Vision.Manager;
using Vision.Module;
using VisionManager;
using VisionManager.Assets;
using VisionManager.Assets.Image;
using Debug = UnityEngine.Debug;

namespace Vision.Editor
{

    /// <summary>
    /// Editor controller that holds the editor data, tools, saver and undo history, and acts on the
    /// current selection in `Data`.
    /// </summary>
    public class VisionEditor
    {
        /// <summary>
        /// Relative path. `BackHomeSaveProject` resolves it against the process working directory
        /// through `FileInfo.FullName` when no save location has been chosen yet.
        /// </summary>
        public const string TempProjectDir = "Temp/_project.fsv";
        public ProjectSaver Saver { get; set; }
        /// <summary>
        /// The builder and selecter are read from static holders on every access, so they always
        /// reflect the current application-wide instances.
        /// </summary>
        IVisionBuilder Builder { get => VisionApp.Builder; }
        VisionSelecter Selecter { get => VisionEditorUtility.Selecter; }

        /// <summary>
        /// Static, so `ApplyAutoSaveTimeConfig` changes it for every editor instance. It starts at
        /// 20.
        /// </summary>
        public static float AutoSaveTime = 20;

        public VisionEditorData Data { get; set; }
        public EditorTools Tools { get; set; }
        /// <summary>
        /// Undo history for items created by the `Build*` and `Create*` methods. Paste, cut-paste,
        /// delete, undo and redo go through `VisionApp.History` instead.
        /// </summary>
        public CalraRio.Unity.ITimeLineSystem UndoSystem = new CalraRio.Unity.UndoSystem();

        public VisionEditor()
        {
            Tools = new EditorTools();
            Data = new VisionEditorData();
            Saver = new ProjectSaver();

        }

        /// <summary>
        /// Per-frame entry point that does nothing while `VisionApp.isRuntimeEditor` is set.
        /// Shortcut keys are handled before the tools run, and double-click text creation runs
        /// last.
        /// </summary>
        public void Run()
        {
            if (VisionApp.isRuntimeEditor)
                return;
            ActionForSpecialKey();
            Tools.Run();
            ActionForProtable();



        }

        /// <summary>
        /// Takes an already built video object and moves it to the centre of the selected canvas
        /// with zero local rotation before selecting it. Unlike the image and SVG paths, it does
        /// not register the object for undo.
        /// </summary>
        internal void BuildNewVideo(MonoVisionVideo duplicate)
        {
            // Null-conditional chain: a missing editor data object, no selected canvas, or a
            // canvas without a canvas item all count as "no canvas" and only log a warning.
            if (Data?.CurrentSelectedCanvas?.GetCanvasItem() == null)
            {
                Debug.LogWarning("选择了图像,但是没有在场景中创建,理由是没有选中的画布");
                return;
            }
            duplicate.transform.SetParent(Data.CurrentSelectedCanvas.transform);
            duplicate.transform.localPosition = Vector3.zero;
            duplicate.transform.localEulerAngles = Vector3.zero;

            Selecter.ManaulSelect(duplicate);
        }

        /// <summary>
        /// Creates a scene image for an already loaded image asset. The asset is referenced by its
        /// CRC, and the image takes the asset's default size.
        /// </summary>
        internal void BuildNewImage(ImageAsset data)
        {
            var canvasItem = Data?.CurrentSelectedCanvas?.GetCanvasItem();
            if (canvasItem == null)
            {
                Debug.LogWarning("选择了图像,但是没有在场景中创建,理由是没有选中的画布");
                return;
            }
            VisionImage vi = new VisionImage();
            vi.ImageCRC = data.CRC;
            // The image joins the group of the selected canvas, so it is saved with that canvas's
            // group.
            vi.GroupIndex = canvasItem.GroupIndex;
            vi.SizeDelta = data.GetDefaultSize();
            MonoVisionImage monoimg = Builder.imgBuilder.Build();
            monoimg.transform.SetParent(Data.CurrentSelectedCanvas.transform);
            monoimg.SetVisionImage(vi);
            // Position and facing come from the editor raycaster, so the image lies on the surface
            // the pointer hit, with its forward axis along the hit normal.
            monoimg.transform.position = VisionEditorUtility.Caster.HitPoint;
            monoimg.transform.forward = VisionEditorUtility.Caster.HitNormal;
            Selecter.ManaulSelect(monoimg);
            UndoSystem.RegisterCreatedObjects(monoimg);
            // The flush is deferred with a delay argument of 1, so it runs after the new object
            // has been set up in the scene rather than in the same call.
            CoroutineHelper.DoInLater(() =>
            {
                monoimg.Flush();
            }, 1);
        }

        /// <summary>
        /// Resets every Skybox component to the default material first; passing null to
        /// `SetSkyboxMaterial` falls back to the default. The stored skybox file is then deleted on
        /// a worker thread, so the frame does not wait on file I/O.
        /// </summary>
        internal void ClearSkybox()
        {
            SetSkyboxMaterial(null);
            Task.Run(() =>
            {
                if (File.Exists(".fsv~/____skybox"))
                {
                    File.Delete(".fsv~/____skybox");
                }
            });
        }

        /// <summary>
        /// Destroys the ground renderer's GameObject when one exists and clears the reference. It
        /// then deletes the stored ground file synchronously, unlike `ClearSkybox`.
        /// </summary>
        internal void ClearGround()
        {
            GameObject go = Data?.GroundMeshRenderer?.gameObject;
            if (go)
            {
                GameObject.Destroy(go);
                Data.GroundMeshRenderer = null;
            }
            if (File.Exists(".fsv~/____ground"))
            {
                File.Delete(".fsv~/____ground");
            }
        }

        /// <summary>
        /// Decodes the ground's Base64 material data and writes the raw bytes to the fixed ground
        /// file, replacing any earlier one. Invalid Base64 throws `FormatException` from `Convert`
        /// before any file is written.
        /// </summary>
        internal void SetGround(VisionGround ground)
        {
            File.WriteAllBytes(".fsv~/____ground", Convert.FromBase64String(ground.GroundMaterialData));
        }

        /// <summary>
        /// Double-click handling inside the editor area. On a text item that the 2D raycaster
        /// reports under the pointer, this enables its input. On anything else, it tries to create
        /// a new text.
        /// </summary>
        private void ActionForProtable()
        {
            if (UserInputUtility.DoubleClick && VisionApp.MouseInEditorArea)
            {
                if (Data.CurrentSelect is MonoVisionText)
                {
                    // The hit list is checked so that a double click elsewhere does not open
                    // editing on a text that is merely selected.
                    var l = Vision2DEditorRaycaster.ManualDetetive();
                    if (l.Contains(Data.CurrentSelect))
                    {
                        (Data.CurrentSelect as MonoVisionText).EnableInput();
                    }
                }
                else
                {
                    VisionApp.Editor.BuildNewTextByLastSelectedFont();
                }
            }
        }

        /// <summary>
        /// Same flow as `BuildNewImage`, but for an SVG shape wrapped in a new `VisionShape`. It
        /// does not set a group index on the shape here.
        /// </summary>
        internal void CreateSVG(SVGModule shape)
        {
            if (Data?.CurrentSelectedCanvas?.GetCanvasItem() == null)
            {
                Debug.LogWarning("选择了图像,但是没有在场景中创建,理由是没有选中的画布");
                return;
            }
            MonoVisionSVG monosvg = Builder.svgBuilder.Build();
            monosvg.transform.SetParent(Data.CurrentSelectedCanvas.transform);
            monosvg.SetShape(new VisionShape(shape));
            monosvg.transform.position = VisionEditorUtility.Caster.HitPoint;
            monosvg.transform.forward = VisionEditorUtility.Caster.HitNormal;
            Selecter.ManaulSelect(monosvg);
            UndoSystem.RegisterCreatedObjects(monosvg);
            CoroutineHelper.DoInLater(() =>
            {
                monosvg.Flush();
            }, 1);
        }

        /// <summary>
        /// Shortcut dispatch. Each Ctrl combination is tested on its own, so several actions can
        /// fire in one frame if several keys go down together. Redo is checked before undo, and
        /// copy before cut and paste.
        /// </summary>
        private void ActionForSpecialKey()
        {
            if (UserInputUtility.Ctrl)
            {
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.RedoKey))
                {
                    Redo();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.UndoKey))
                {
                    Undo();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Copy))
                {
                    Copy();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Cut))
                {
                    Cut();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Paste))
                {
                    Paste();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Clone))
                {
                    Clone();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Preview))
                {
                    PreviewCurrentProject();
                }

            }

            // Ctrl with the focus key aligns the selected canvas to the view. The plain focus key
            // below focuses the camera on the selection instead.
            if (UserInputUtility.Ctrl && UserInputUtility.GetDown(VisionEditorPanel.singleton.FocusTo))
            {
                VisionEditorUtility.TryAlignCanvasToCurrentView();
            }

            // Focus shortcuts without modifiers are ignored while any command modifier is held,
            // while the 2D editor is blocked, or while a text item is being edited, so typing
            // those keys into text does not move the camera.
            if (!UserInputUtility.AnyCmd && !VisionApp.Block2DEditor && !MonoVisionText.AnyTextEditing)
            {
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.FocusTo))
                {
                    VisionEditorUtility.FocusToCurrent();
                }
                if (UserInputUtility.GetDown(VisionEditorPanel.singleton.ViewCenter))
                {
                    VisionEditorUtility.FocusToScreenCenter();
                }
            }

            // Delete is checked every frame, independently of Ctrl.
            if (CanDelete())
            {
                Delete();
            }
        }

        /// <summary>
        /// Starts the preview at the canvas that is selected or that contains the selected item.
        /// For example, a serialize index of 3 gives preview index 2, and with nothing selected the
        /// preview starts at 0.
        /// </summary>
        private void PreviewCurrentProject()
        {
            var currentSelected = VisionApp.Editor.Data.CurrentSelect;


            int index = 0;
            if (currentSelected)
            {

                var canvas = currentSelected as MonoVisionCanvas;
                // A non-canvas selection is assumed to sit directly under its canvas, so the
                // canvas is looked up on the transform's parent.
                if (!canvas)
                    canvas = currentSelected.transform.parent.GetComponent<MonoVisionCanvas>();

                index = GroupPlayControl.GetSerializeIndex(canvas) - 1;
            }
            else
                index = 0;


            EditorSystem.PreviewCurrent(index);
        }

        /// <summary>
        /// True only when one of the two delete keys went down this frame and no Unity input field
        /// has focus.
        /// </summary>
        private bool CanDelete()
        {
            if (UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Delete_1) || UserInputUtility.GetDown(VisionEditorPanel.singleton.Content_Delete_2))
            {
                if (VisionApp.GetIfAnyUnityInputFieldFocused())//任何输入面板则不允许删除内容
                    return false;
                return true;
            }
            return false;
        }

        internal void SaveProjectAsNew()
        {
            Saver.SaveAsNew();
        }

        /// <summary>
        /// Builds a canvas whose group index is one past the current canvas count; with 2 canvases
        /// it gets group 3. It is aligned to the current view, parented under `D2Root`, flushed,
        /// registered for undo and selected.
        /// </summary>
        internal MonoVisionCanvas BuildNewCanvas()
        {
            VisionCanvas canvas = new VisionCanvas();
            canvas.GroupIndex = Data.CanvasDatas.Count + 1;
            // Refreshes the canvas list before the new canvas exists. The call after parenting is
            // the one that adds the new canvas to `CanvasDatas`.
            SetCanvasDatasDirty();
            MonoVisionCanvas monoc = VisionApp.Builder.BuildCanvas();
            monoc.AlignToCurrentView();
            monoc.transform.SetParent(Data.D2Root);
            monoc.SetVisionCanvas(canvas);
            monoc.Flush();

            UndoSystem.RegisterCreatedObjects(monoc);
            VisionEditorUtility.Selecter.ManaulSelect(monoc);
            SetCanvasDatasDirty();
            return monoc;

        }

        /// <summary>
        /// Rebuilds `CanvasDatas` from every `MonoVisionCanvas` found under `D2Root`, including
        /// inactive ones as `GetComponentsInChildren` is used without arguments, in hierarchy
        /// order.
        /// </summary>
        internal void SetCanvasDatasDirty()
        {
            Data.CanvasDatas.Clear();
            MonoVisionCanvas[] c = Data.D2Root.GetComponentsInChildren<MonoVisionCanvas>();
            Data.CanvasDatas.AddRange(c);
        }

        /// <summary>
        /// Converts the active canvases into the `VisionGroup` array on the current project.
        /// Canvases are sorted by display index, and each group's `Index` is its 1-based position
        /// in that order. For example, display indices 7, 3 and 5 become groups 3, 1 and 2.
        /// </summary>
        public void Flush()
        {
            // The list returned by `CanvasDataActives` is sorted in place before being copied to
            // an array.
            List<MonoVisionCanvas> mvclist = Data.CanvasDataActives;
            mvclist.Sort(new SortMonoVisionCanvasByDisplayIndex());
            MonoVisionCanvas[] mvcs = mvclist.ToArray();
            VisionGroup[] vgs = new VisionGroup[mvcs.Length];
            for (int i = 0; i < vgs.Length; i++)
            {

                // Each canvas and each of its items is flushed before its data is read, so the
                // group holds the values currently shown in the scene.
                mvcs[i].Flush();
                vgs[i] = new VisionGroup()
                {
                    Canvas = mvcs[i].GetCanvasItem(),
                    Images = new List<VisionImage>(),
                    Texts = new List<VisionText>(),
                    Shapes = new List<VisionShape>(),
                    Index = i + 1,
                    ObservationPoint = mvcs[i].GetObservationPoint()
                };

                // Items are collected from the whole subtree of the canvas, in hierarchy order,
                // and added as texts, then images, then shapes.
                MonoVisionText[] texts = mvcs[i].GetComponentsInChildren<MonoVisionText>();
                MonoVisionImage[] imgs = mvcs[i].GetComponentsInChildren<MonoVisionImage>();
                MonoVisionSVG[] svgs = mvcs[i].GetComponentsInChildren<MonoVisionSVG>();
                for (int j = 0; j < texts.Length; j++)
                {
                    texts[j].Flush();
                    vgs[i].Add(texts[j].Text);
                }
                for (int j = 0; j < imgs.Length; j++)
                {
                    imgs[j].Flush();
                    vgs[i].Add(imgs[j].Image);
                }
                for (int j = 0; j < svgs.Length; j++)
                {
                    svgs[j].Flush();
                    vgs[i].Add(svgs[j].Shape);
                }
            }
            // The whole array replaces the project data in one assignment, so canvases that are no
            // longer active drop out of it.
            ProjectManagerUtility.Current.Data = vgs;
        }

        /// <summary>
        /// Imports an image file into the selected canvas. With no canvas, it shows a tip and
        /// closes it through the returned callback after a delay of 2.25. With `midcenter` true,
        /// the image goes to the canvas centre instead of the raycast hit. Unlike `BuildNewImage`,
        /// the new image is not selected.
        /// </summary>
        internal void ImportAndBuildNewImage(bool midcenter = false)
        {
            if (Data?.CurrentSelectedCanvas?.GetCanvasItem() == null)
            {

                var close = VisionTipsText.ShowTipDirect("您需要先选择需要导入的画布（镜头），再导入素材", Vector2.zero, VisionTipsText.Pointer.center);
                CoroutineHelper.DoInLater(() =>
                {
                    close(0.55f);
                }, 2.25f);
            }
            else
            {
                FileBrowser.OpenFileAsync("图像文件|*.png;*.jpg;*.bmp", (fileok, filename) =>
                {
                    if (fileok)
                    {

                        // A file that `CreateFromFile` cannot load shows a message box and creates
                        // nothing. The message mentions GIF files.
                        if (!ImageAsset.CreateFromFile(filename, out ImageAsset ia))
                        {
                            MessageBox.ShowTopMost($"无法加载图像{filename}，请检查后再试，当前版本无法加载GIF格式文件，如果您使用的是Gif文件，请尝试先转换格式后再导入");
                            return;
                        }
                        // The source file is copied in the background to a name built from the
                        // image CRC, overwriting any earlier copy, so importing the same image
                        // twice reuses one file.
                        string imgSaveName = $"{".fsv~/"}{ia.CRC}.img";
                        Task.Run(() =>
                        {
                            File.Copy(filename, imgSaveName, true);
                        });

                        // The asset is added to the application's asset list before the scene
                        // image that refers to it by CRC is built.
                        VisionApp.assets.AddImage(ia);

                        VisionImage vi = new VisionImage();
                        vi.ImageCRC = ia.CRC;
                        vi.GroupIndex = Data.CurrentSelectedCanvas.GetCanvasItem().GroupIndex;
                        vi.SizeDelta = ia.GetDefaultSize();
                        MonoVisionImage monoimg = Builder.imgBuilder.Build();
                        monoimg.transform.SetParent(Data.CurrentSelectedCanvas.transform);
                        monoimg.SetVisionImage(vi);
                        if (midcenter)
                        {
                            monoimg.transform.localPosition = Vector3.zero;
                            monoimg.transform.localEulerAngles = Vector3.zero;
                        }
                        else
                        {
                            monoimg.transform.position = VisionEditorUtility.Caster.HitPoint;
                            monoimg.transform.forward = VisionEditorUtility.Caster.HitNormal;
                        }

                        UndoSystem.RegisterCreatedObjects(monoimg);
                        CoroutineHelper.DoInLater(() =>
                        {
                            monoimg.Flush();
                        }, 1);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Cancel open file, do not create image to scene");
                    }
                });
            }
        }

        /// <summary>
        /// Replaces the picture of an existing image with one chosen from a file. It keeps the
        /// image's current `VisionImage`, so size and group stay as they were and only the CRC
        /// changes. Cancelling the dialog does nothing.
        /// </summary>
        internal void ImportAndBuildSetImage(MonoVisionImage monoimg)
        {
            FileBrowser.OpenFileAsync("图像文件|*.png;*.jpg;*.bmp", (fileok, filename) =>
            {
                if (fileok)
                {
                    if (!ImageAsset.CreateFromFile(filename, out VisionManager.Assets.Image.ImageAsset ia))
                    {
                        MessageBox.ShowTopMost($"无法加载图像{filename}，请检查后再试，当前版本无法加载GIF格式文件，如果您使用的是Gif文件，请尝试先转换格式后再导入");
                        return;
                    }
                    VisionApp.assets.AddImage(ia);

                    VisionImage vi = monoimg.Image;
                    vi.ImageCRC = ia.CRC;
                    string imgSaveName = $"{".fsv~/"}{ia.CRC}.img";
                    Task.Run(() =>
                    {
                        File.Copy(filename, imgSaveName, true);
                    });

                    monoimg.SetVisionImage(vi);

                    CoroutineHelper.DoInLater(() =>
                    {
                        monoimg.Flush();
                    }, 1);
                }
            });
        }

        /// <summary>
        /// Creates a text from a font preset at the raycast hit and opens it for typing. It returns
        /// false and shows a tip when no canvas is selected.
        /// </summary>
        internal bool BuildNewText(VisionTextPreset data, string customString = "")
        {
            if (Data?.CurrentSelectedCanvas?.GetCanvasItem() == null)
            {
                VisionTipsText.ShowTip("您需要把文本对象拖动到一个<color=orange><b>已经选择</b></color>了的\n画布（镜头）之内才能再场景里面创建", 3.25f, 0.35f, Vector2.zero, VisionTipsText.Pointer.center);
                return false;
            }

            VisionText txt = new VisionText();
            txt.PlainText = "SampleText";
            // Later edits are made on the result of `SerializeClone`, not on the preset that was
            // passed in.
            var serFontObj = SerializeHelper.SerializeClone(data);

            // With no custom string, the displayed tag text depends on whether the font supports
            // Chinese, while `PlainText` stays "SampleText". A custom string sets both fields.
            if (string.IsNullOrEmpty(customString))
                txt.TagText = serFontObj.Font.GetFont().CN_Support ? "示例文本" : "SampleText";
            else
                txt.PlainText = txt.TagText = customString;

            txt.GroupIndex = Data.CurrentSelectedCanvas.GetCanvasItem().GroupIndex;
            MonoVisionText monotxt = Builder.txtBuilder.Build();
            monotxt.transform.SetParent(Data.CurrentSelectedCanvas.transform);
            monotxt.transform.localPosition = UnityEngine.Vector3.zero;

            monotxt.SetVisionText(txt);



            // The preset font size is scaled by 1.35 before it is applied (40 becomes 54). The
            // component size that `LoadPresetData` sets is then divided by 1000.
            serFontObj.Font.FontSize *= 1.35f;
            VisionHelper.LoadPresetData(monotxt.txtComponent, serFontObj);
            monotxt.txtComponent.fontSize /= 1000;
            monotxt.txtComponent.color = UnityEngine.Color.white;

            monotxt.transform.position = VisionEditorUtility.Caster.HitPoint;
            monotxt.transform.forward = VisionEditorUtility.Caster.HitNormal;
            // Flushed once right away and once more after the delayed call.
            monotxt.Flush();
            CoroutineHelper.DoInLater(() =>
            {
                monotxt.Flush();
            }, 1);
            UndoSystem.RegisterCreatedObjects(monotxt);
            // Selects the text and enables input immediately, unlike the other text builders,
            // which do this after 0.25.
            OnCreateMonoVisionText(monotxt);
            return true;
        }

        private void OnCreateMonoVisionText(MonoVisionText mvt)
        {
            Selecter.ManaulSelect(mvt);
            mvt.EnableInput();
        }

        /// <summary>
        /// 双击创建文本,创建前自动检测位置,如果不是在MvisionCanvas内部,则不让创建
        /// </summary>
        internal void BuildNewTextByLastSelectedFont()
        {
            // Returns silently without a selected canvas. Creation only goes ahead when the 2D
            // raycaster's hits at the pointer include the selected canvas's GameObject; otherwise
            // a tip is shown.
            var current = Data?.CurrentSelectedCanvas;
            if (current == null)
                return;

            var d = Vision2DEditorRaycaster.ManualDetetive();

            bool suc = false;
            foreach (var item in d)
            {
                if (item.gameObject.Equals(current.gameObject))
                {
                    suc = true;
                    break;
                }
            }
            if (!suc)
            {
                VisionTipsText.ShowTip("为了确保您创建的内容可见，\n请在<color=blue>画布以内</color>双击创建文本.", 1, 0.25f, Vector2.zero, VisionTipsText.Pointer.center);
                return;
            }

            // Uses the last font active in the text prefab panel when there is one; otherwise the
            // text keeps its default font.
            VisionFont font = TextPrefabsPanel.LastActiveFont;
            VisionText txt = new VisionText();
            txt.PlainText = txt.TagText = "示例文本";

            // The group index comes from the canvas display index here, while the preset builder
            // uses the canvas item's group index.
            txt.GroupIndex = current.DisplayIndex;

            if (font != null)
            {
                txt.Font = new VisionFontInfo(font);
            }

            MonoVisionText monotxt = Builder.txtBuilder.Build();
            monotxt.transform.SetParent(Data.CurrentSelectedCanvas.transform);

            monotxt.SetVisionText(txt);
            monotxt.transform.position = VisionEditorUtility.Caster.HitPoint;
            monotxt.transform.forward = VisionEditorUtility.Caster.HitNormal;
            monotxt.Flush();
            CoroutineHelper.DoInLater(() =>
            {
                monotxt.Flush();
            }, 1);

            UndoSystem.RegisterCreatedObjects(monotxt);

            // Selection and text input are delayed by 0.25 so they happen after the object is set
            // up.
            CoroutineHelper.DoInLater(() =>
            {
                ///延迟激活文本输入面板
                Selecter.ManaulSelect(monotxt);
                monotxt.EnableInput();
            }, 0.25f);
        }

        /// <summary>
        /// Creates a text at the centre of the selected canvas with zero local rotation. There is
        /// no raycast check, since the position does not depend on the pointer.
        /// </summary>
        internal void BuildNewTextOnCurrentSelectCanvas()
        {
            var current = Data?.CurrentSelectedCanvas;
            if (current == null)
                return;
            VisionText txt = new VisionText();
            txt.PlainText = txt.TagText = "示例文本";
            txt.GroupIndex = current.DisplayIndex;
            MonoVisionText monotxt = Builder.txtBuilder.Build();
            monotxt.transform.SetParent(Data.CurrentSelectedCanvas.transform);

            monotxt.SetVisionText(txt);
            monotxt.transform.localPosition = Vector3.zero;
            monotxt.transform.localEulerAngles = Vector3.zero;
            monotxt.Flush();

            CoroutineHelper.DoInLater(() =>
            {
                monotxt.Flush();
            }, 1);
            UndoSystem.RegisterCreatedObjects(monotxt);

            CoroutineHelper.DoInLater(() =>
            {
                ///延迟激活文本输入面板
                Selecter.ManaulSelect(monotxt);
                monotxt.EnableInput();
            }, 0.25f);
        }

        /// <summary>
        /// Same as `BuildNewTextByLastSelectedFont` without the font choice, but it returns whether
        /// a text was made. With `isMidCenterCreate`, the text goes to the canvas centre, yet the
        /// raycast check still applies.
        /// </summary>
        internal bool BuildNewText(bool isMidCenterCreate = false)
        {
            var current = Data?.CurrentSelectedCanvas;
            if (current == null)
                return false;

            var d = Vision2DEditorRaycaster.ManualDetetive();

            bool suc = false;
            foreach (var item in d)
            {
                if (item.gameObject.Equals(current.gameObject))
                {
                    suc = true;
                    break;
                }
            }
            if (!suc)
            {
                VisionTipsText.ShowTip("为了确保您创建的内容可见，\n请在<color=blue>画布以内</color>双击创建文本.", 1, 0.25f, Vector2.zero, VisionTipsText.Pointer.center);
                return false;
            }

            VisionText txt = new VisionText();
            txt.PlainText = txt.TagText = "示例文本";

            txt.GroupIndex = current.DisplayIndex;

            MonoVisionText monotxt = Builder.txtBuilder.Build();
            monotxt.transform.SetParent(Data.CurrentSelectedCanvas.transform);

            monotxt.SetVisionText(txt);

            if (isMidCenterCreate)
            {
                monotxt.transform.localPosition = Vector3.zero;
                monotxt.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                monotxt.transform.position = VisionEditorUtility.Caster.HitPoint;
                monotxt.transform.forward = VisionEditorUtility.Caster.HitNormal;
            }
            monotxt.Flush();

            CoroutineHelper.DoInLater(() =>
            {
                monotxt.Flush();
            }, 1);
            UndoSystem.RegisterCreatedObjects(monotxt);

            CoroutineHelper.DoInLater(() =>
            {
                ///延迟激活文本输入面板
                Selecter.ManaulSelect(monotxt);
                monotxt.EnableInput();
            }, 0.25f);


            return true;
        }

        /// <summary>
        /// Stores the skybox data and applies the material it loads asynchronously to every Skybox
        /// component. A null material leaves the skyboxes unchanged.
        /// </summary>
        [Obsolete("Using load skybox from temp instead")]
        public void SetSkybox(SkyboxData sky)
        {
            Data.SkyBox = sky;

            sky.LoadSkyboxAsync(mat =>
            {
                LoadingBlock.SetOff("set sky");
                if (!mat)
                {
                    return;
                }
                Debug.Log("Success load sky box:" + mat.name);
                foreach (Skybox skybox in GameObject.FindObjectsOfType<Skybox>())
                {
                    skybox.material = mat;
                }
            });
        }

        /// <summary>
        /// Starts the coroutine that loads the skybox from its stored file, only when that file
        /// exists.
        /// </summary>
        internal void TryLoadSkyboxFromTemp()
        {
            if (File.Exists(".fsv~/____skybox"))
            {
                CoroutineHelper.PushCoroutine(AsyncLoadSkybox());
            }
        }

        /// <summary>
        /// Shows the loading block, waits for the end of the frame, then loads the stored file as
        /// an asset bundle. The first material in it is applied. The loading block is turned off
        /// whether or not a bundle or material was found.
        /// </summary>
        IEnumerator AsyncLoadSkybox()
        {
            LoadingBlock.SetOn("开始设置天空盒子");
            yield return new WaitForEndOfFrame();
            AssetBundleCreateRequest abcq = AssetBundle.LoadFromFileAsync(new FileInfo(".fsv~/____skybox").FullName);
            yield return abcq;
            AssetBundle ab = abcq.assetBundle;

            if (ab != null)
            {
                var mas = ab.LoadAllAssets<Material>();
                if (mas != null && mas.Length > 0)
                {
                    SetSkyboxMaterial(mas[0]);
                }
                // `Unload(false)` frees the bundle but keeps the loaded material alive, so the
                // skyboxes keep using it.
                ab.Unload(false);
            }

            LoadingBlock.SetOff("");
        }

        /// <summary>
        /// Assigns one material to every Skybox component in the scene. A null or destroyed
        /// material is replaced by the default skybox material.
        /// </summary>
        internal static void SetSkyboxMaterial(Material mat)
        {
            if (!mat)
            {
                mat = AssetsUtility.LoadDefaultSkyboxMaterial();
            }

            foreach (Skybox skybox in GameObject.FindObjectsOfType<Skybox>())
            {
                skybox.material = mat;
            }

        }

        /// <summary>
        /// Selects an active canvas by 1-based position, where -1 means the last one. The value is
        /// clamped to the list range. With 3 canvases, -1 gives 3, which becomes index 2; 0 becomes
        /// -1, clamped to 0; and 5 becomes 4, clamped to 2. The camera then focuses on the
        /// selection's observation point.
        /// </summary>
        internal void SelectAs(int v)
        {
            if (v == -1)
            {
                v = Data.CanvasDataActives.Count;
            }
            v--;
            v = Mathf.Clamp(v, 0, Data.CanvasDataActives.Count - 1);

            Selecter.ManaulSelect(Data.CanvasDataActives[v]);
            CameraView.Singleton.FocusTo(Selecter?.item?.GetObservationPoint());//图层面板选择,使用聚焦动画过度

        }

        #region 复制粘贴
        /// <summary>
        /// Hidden clones taken by `Copy`. They stay after a paste, so the same content can be
        /// pasted several times.
        /// </summary>
        MonoVisionItem[] Copies;

        /// <summary>
        /// Copies the selection and pastes it at once, which also replaces the clipboard.
        /// </summary>
        private void Clone()
        {
            Copy();
            Paste();
        }

        bool Copiable()
        {
            return Data.SelectedItems != null && Data.SelectedItems.Count > 0 ? true : false;
        }

        /// <summary>
        /// True while cut items are waiting to be pasted. While it is set, `Paste` moves the
        /// originals in `markAsCuts` instead of cloning `Copies`.
        /// </summary>
        bool isObjectsCut = false;
        /// <summary>
        /// The cut originals themselves, deactivated until they are pasted or restored.
        /// </summary>
        MonoVisionItem[] markAsCuts;

        /// <summary>
        /// Paste entry. A pending cut is handled by `HandleCutPaste`. Otherwise, nothing happens
        /// while a TextMeshPro or Unity UI input field has focus or a text item is being edited, so
        /// Ctrl+V in a text box does not also paste scene objects.
        /// </summary>
        private void Paste()
        {
            if (isObjectsCut)
            {
                HandleCutPaste();
                return;
            }

            if (Copies == null || Copies.Length == 0)
            {
                return;//未黏贴任何曾经复制的内容
            }

            UnityEngine.Debug.Log("paste .........");
            //如果焦点在输入框内部
            TMPro.TMP_InputField[] itxt = GameObject.FindObjectsOfType<TMPro.TMP_InputField>();
            for (int i = 0; i < itxt.Length; i++)
            {
                if (itxt[i].isFocused)
                {
                    Debug.Log($"{itxt[i].name} is lock paste. ");
                    return;
                }
            }

            UnityEngine.UI.InputField[] itmp = GameObject.FindObjectsOfType<UnityEngine.UI.InputField>();
            for (int i = 0; i < itmp.Length; i++)
            {
                if (itmp[i].isFocused)
                {
                    Debug.Log($"{itmp[i].name} is lock paste. ");
                    return;
                }
            }

            if (MonoVisionText.AnyTextEditing)
            {
                Debug.Log($"{"monovisiontext"} is lock paste. ");
                return;
            }

            if (Copies == null || Copies.Length == 0)
            {
                return;//未黏贴任何曾经复制的内容
            }

            // A single copied canvas is pasted as a new canvas placed one past the current count,
            // for example display index 4 when there are 3. It is aligned to the current view
            // rather than added to a selected canvas.
            if (Copies?.Length == 1 && Copies[0] is MonoVisionCanvas)
            {
                MonoVisionCanvas c = Copies[0] as MonoVisionCanvas;
                MonoVisionCanvas cp = c.Clone() as MonoVisionCanvas;
                cp.DisplayIndex = Data.CanvasDatas.Count + 1;
                cp.gameObject.SetActive(true);
                cp.AlignToCurrentView();
                cp.Flush();
                VisionApp.History.RegisterCreatedObjects(cp);
                VisionApp.Selecter.ManaulSelect(cp);
                SetCanvasDatasDirty();
                return;
            }

            // Without a selected canvas, the target becomes the selected canvas itself or the
            // parent canvas of the selected item. With nothing selected, a message box is shown.
            if (!Data.CurrentSelectedCanvas)
            {
                if (Data.CurrentSelect)
                {
                    if (Data.CurrentSelect is MonoVisionCanvas)
                    {
                        Data.CurrentSelectedCanvas = Data.CurrentSelect as MonoVisionCanvas;
                    }
                    else
                    {
                        Data.CurrentSelectedCanvas = Data.CurrentSelect.transform.parent.GetComponent<MonoVisionCanvas>();
                    }
                }
                else
                {
                    MessageBox.ShowTopMost("您必须先选择一个画布来黏贴内容");
                    return;
                }
            }

            if (!Data.CurrentSelectedCanvas)
            {
                MessageBox.ShowTopMost("您必须先选择一个画布来黏贴内容");
                return;
            }

            // Each paste makes fresh clones, so the hidden copies in `Copies` stay untouched for
            // the next paste.
            MonoVisionItem[] cps = new MonoVisionItem[Copies.Length];


            for (int i = 0; i < Copies.Length; i++)
            {
                cps[i] = (MonoVisionItem)Copies[i].Clone();
                cps[i].gameObject.SetActive(true);
                // Anchored position and local rotation are read before reparenting, because
                // `SetParent` keeps the world pose by default and changes the local values. They
                // are re-applied afterwards, shifted by (50, -50) so the paste does not cover the
                // source. Each item also gets a local scale of 1000 under its canvas.
                var anchorPos = (cps[i].transform as RectTransform).anchoredPosition;
                var euler = cps[i].transform.localEulerAngles;
                cps[i].transform.SetParent(Data.CurrentSelectedCanvas.transform);
                cps[i].transform.localScale = Vector3.one * 1000;
                cps[i].transform.localPosition = Vector3.zero;
                (cps[i].transform as RectTransform).anchoredPosition = anchorPos + new Vector2(50, -50);
                cps[i].transform.localEulerAngles = euler;
            }
            // The pasted items become the selection and are recorded in the history as created
            // objects.
            VisionApp.Selecter.ManaulSelect(cps);
            VisionApp.History.RegisterCreatedObjects(cps);
        }

        /// <summary>
        /// Moves the cut originals into the target canvas, using the same input-focus guards and
        /// target rules as `Paste`. A single cut canvas is reactivated, given the next display
        /// index and aligned to the view, with the transform change recorded. Afterwards the cut
        /// state is cleared, so a second paste does nothing.
        /// </summary>
        private void HandleCutPaste()
        {
            UnityEngine.Debug.Log("paste ........cut.");
            //如果焦点在输入框内部
            TMPro.TMP_InputField[] itxt = GameObject.FindObjectsOfType<TMPro.TMP_InputField>();
            for (int i = 0; i < itxt.Length; i++)
            {
                if (itxt[i].isFocused)
                {
                    Debug.Log($"{itxt[i].name} is lock paste. ");
                    return;
                }
            }

            UnityEngine.UI.InputField[] itmp = GameObject.FindObjectsOfType<UnityEngine.UI.InputField>();
            for (int i = 0; i < itmp.Length; i++)
            {
                if (itmp[i].isFocused)
                {
                    Debug.Log($"{itmp[i].name} is lock paste. ");
                    return;
                }
            }

            if (MonoVisionText.AnyTextEditing)
            {
                Debug.Log($"{"monovisiontext"} is lock paste. ");
                return;
            }

            if (markAsCuts == null || markAsCuts.Length == 0)
            {
                return;//未黏贴任何曾经剪切的内容
            }

            if (markAsCuts?.Length == 1 && markAsCuts[0] is MonoVisionCanvas)
            {
                MonoVisionCanvas c = markAsCuts[0] as MonoVisionCanvas;
                VisionApp.History.BeginRecordTransform(c.gameObject.transform);
                c.DisplayIndex = Data.CanvasDatas.Count + 1;
                c.gameObject.SetActive(true);
                c.AlignToCurrentView();
                c.Flush();
                VisionApp.History.EndRecordTransform(c.gameObject.transform);
                VisionApp.Selecter.ManaulSelect(c);
                SetCanvasDatasDirty();
                isObjectsCut = false;
                UnityEngine.Debug.Log("Move Canvas");
                return;
            }
            if (!Data.CurrentSelectedCanvas)
            {
                if (Data.CurrentSelect)
                {
                    if (Data.CurrentSelect is MonoVisionCanvas)
                    {
                        Data.CurrentSelectedCanvas = Data.CurrentSelect as MonoVisionCanvas;
                    }
                    else
                    {
                        Data.CurrentSelectedCanvas = Data.CurrentSelect.transform.parent.GetComponent<MonoVisionCanvas>();
                    }
                }
                else
                {
                    MessageBox.ShowTopMost("您必须先选择一个画布来黏贴内容");
                    return;
                }
            }

            if (!Data.CurrentSelectedCanvas)
            {
                MessageBox.ShowTopMost("您必须先选择一个画布来黏贴内容");
                return;
            }

            MonoVisionItem[] cps = new MonoVisionItem[markAsCuts.Length];

            // All moves are recorded as one history step, so one undo reverses the whole paste.
            // Each move records parent and sibling index before and after the reparent.
            VisionApp.History.BeginRecord();
            for (int i = 0; i < markAsCuts.Length; i++)
            {
                cps[i] = markAsCuts[i];
                cps[i].gameObject.SetActive(true);
                VisionApp.History.BeginRecordTransform(markAsCuts[i].transform, markAsCuts[i].transform.parent, markAsCuts[i].transform.GetSiblingIndex());
                var anchorPos = (cps[i].transform as RectTransform).anchoredPosition;
                var euler = cps[i].transform.localEulerAngles;
                cps[i].transform.SetParent(Data.CurrentSelectedCanvas.transform);
                cps[i].transform.localScale = Vector3.one * 1000;
                cps[i].transform.localPosition = Vector3.zero;
                (cps[i].transform as RectTransform).anchoredPosition = anchorPos + new Vector2(50, -50);
                cps[i].transform.localEulerAngles = euler;
                VisionApp.History.EndRecordTransform(markAsCuts[i].transform, markAsCuts[i].transform.parent, markAsCuts[i].transform.GetSiblingIndex());
            }
            VisionApp.History.EndRecord();
            VisionApp.Selecter.ManaulSelect(cps);
            UnityEngine.Debug.Log("End parse cuted value");
            isObjectsCut = false;

            markAsCuts = null;

        }

        /// <summary>
        /// Cuts the selection by hiding the selected items and remembering them, then clears the
        /// selection. Copies are discarded first, so the next paste takes the cut path. An empty
        /// selection changes nothing beyond discarding copies and leaves any earlier cut pending.
        /// </summary>
        private void Cut()
        {
            ClearCopiesItem();

            MonoVisionItem[] selecteds = Data.SelectedItems.ToArray();

            if (selecteds == null || selecteds.Length == 0)
            {
                return;
            }

            // Any earlier pending cut is made visible again before the new one replaces it, so
            // items are not left hidden with nothing referring to them.
            RestoreCutItems();
            markAsCuts = new MonoVisionItem[selecteds.Length];

            for (int i = 0; i < selecteds.Length; i++)
            {
                markAsCuts[i] = selecteds[i];
                markAsCuts[i].gameObject.SetActive(false);
            }

            isObjectsCut = true;

            VisionApp.Selecter.ManaulCancelSelect();
        }

        /// <summary>
        /// Copies the selection as hidden clones. A pending cut is restored first, so switching
        /// from cut to copy makes the cut items reappear. An empty selection leaves an empty
        /// `Copies` array, and `Paste` then ignores it.
        /// </summary>
        private void Copy()
        {
            RestoreCutItems();
            ClearCopiesItem();

            MonoVisionItem[] selecteds = Data.SelectedItems.ToArray();

            Copies = new MonoVisionItem[selecteds.Length];

            for (int i = 0; i < selecteds.Length; i++)
            {
                Copies[i] = selecteds[i].Clone();
                Copies[i].gameObject.SetActive(false);

            }
            UnityEngine.Debug.Log("复制成功：" + Copies.Length);

        }

        /// <summary>
        /// Destroys the hidden clones immediately and clears `Copies`. Entries whose objects were
        /// already destroyed are skipped by the Unity null check.
        /// </summary>
        void ClearCopiesItem()
        {
            if (Copies != null)
            {
                for (int i = 0; i < Copies.Length; i++)
                {
                    if (Copies[i])
                        GameObject.DestroyImmediate(Copies[i].gameObject);

                }
            }
            Copies = null;
        }

        /// <summary>
        /// Reactivates the cut items when a cut is pending and always clears the cut state.
        /// </summary>
        private void RestoreCutItems()
        {
            if (isObjectsCut && markAsCuts != null)
            {
                for (int i = 0; i < markAsCuts.Length; i++)
                {
                    if (markAsCuts[i])
                        markAsCuts[i].gameObject.SetActive(true);
                }
            }
            isObjectsCut = false;
            markAsCuts = null;
        }

        #endregion

        /// <summary>
        /// Deletes every selected item as one history step, then clears the selection and refreshes
        /// the animation panel. When the current selection is a text being edited, or the text
        /// properties panel is editing, the key belongs to that text and nothing is deleted.
        /// </summary>
        private void Delete()
        {

            var selected = Data.SelectedItems;


            UnityEngine.Debug.Log("delete method entry");

            if (Data.CurrentSelect is MonoVisionText)
            {
                Debug.Log("Wanna destroy monovision text");
                if ((Data.CurrentSelect as MonoVisionText).IsFieldEditing)
                {

                    return;
                }
                if (TextPropertiesPanel.IsFieldEditing)
                {
                    return;
                }
            }


            if (selected != null && selected.Count > 0)
            {

                VisionApp.History.BeginRecord();
                VisionApp.History.Destroys(selected.ToArray());
                VisionApp.Selecter.ManaulCancelSelect();
                VisionApp.History.EndRecord();


                EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
            }
        }




        /// <summary>
        /// Undo and redo act only when the history allows them. The animation panel is refreshed
        /// afterwards because the items it shows may have changed.
        /// </summary>
        private void Undo()
        {
            if (VisionApp.History.CanUndo)
            {
                VisionApp.History.Undo();

                EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
            }
        }

        private void Redo()
        {
            if (VisionApp.History.CanRedo)
            {
                VisionApp.History.Redo();

                EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
            }
        }


        /// <summary>
        /// Flushes the scene into project data, then saves only when a save location is already
        /// set. It returns false without writing anything when none is set.
        /// </summary>
        internal bool QuitSaveProject()
        {
            Flush();
            if (!Saver.hasSaveLocation)
            {
                return false;
            }
            else
            {
                Saver.Save();
                return true;
            }
        }

        /// <summary>
        /// Saving when returning home. Without a save location, the temporary project path is used.
        /// The save runs asynchronously, so true means the save was started, not finished. Only the
        /// finished callback acts on the result.
        /// </summary>
        internal bool BackHomeSaveProject()
        {
            if (!Saver.hasSaveLocation)
            {
                FileInfo fi = new FileInfo(TempProjectDir);
                Saver.SetSavePath(fi.FullName);
            }
            Flush();
            if (!Saver.hasSaveLocation)
            {
                return false;
            }
            else
            {
                ProjectManagerUtility.Master.SaveProjectAsync(ProjectSaver.GetSaveLocation(),
                    new VisionAsyncLogHandler()
                    {
                        Error = err =>
                        {
                        },
                        Finished = BackHomeSaveProjectFinished,
                        Log = log =>
                        {
                        },
                        OnAbort = () =>
                        {
                        },
                        Progress = p =>
                        {
                        },
                        Warning = warm =>
                        {
                        }
                    });
                return true;
            }
        }

        /// <summary>
        /// The first argument is the save result and the second the message shown on failure. On
        /// success, the user may copy the saved file elsewhere. The home page then loads even if
        /// the save dialog was cancelled, but not if the copy throws, in which case an error box is
        /// shown.
        /// </summary>
        private void BackHomeSaveProjectFinished(bool arg1, string arg2)
        {
            if (arg1)
            {
                if (MessageBox.ShowTopMost("文件已经缓存成功，是否保存到本地？", "另存文件？", DefaultButtons.Button2) == DialogResult.YES)
                {
                    FileBrowser.SaveFileAsync("魅演工程|*.fsv", (res, path) =>
                    {
                        try
                        {
                            if (res)
                                File.Copy(ProjectSaver.GetSaveLocation(), path, true);
                            VisionApp.LoadHomePage();

                        }
                        catch (Exception e)
                        {
                            MessageBox.ShowTopMost("存储失败 ,错误：" + e.GetType().Name, "另存文件出错了，注意另存", DefaultButtons.Button1, DefaultICON.MB_ICONERROR);
                        }
                    });
                }
                else
                {
                    VisionApp.LoadHomePage();
                }
            }
            else
            {
                MessageBox.ShowTopMost("未能成功保存项目：" + arg2);
            }
        }

        /// <summary>
        /// Loads the previewer only when at least one active canvas exists; otherwise it shows a
        /// tip.
        /// </summary>
        [Obsolete("Using Async Operation instead.")]
        internal static void PreviewCurrent()
        {
            if (VisionApp.Editor.Data.CanvasDataActives.Count == 0)
            {
                VisionTipsText.ShowTip("为创建任何画布,暂不支持预览,\n请先<b><color=blue>创建画布</color></b>和其他内容之后\n再尝试预览", 3.5f, 0.25f, Vector2.zero, VisionTipsText.Pointer.center);
                return;
            }
            VisionApp.LoadPreviewer();
        }

        internal void ApplyImportConfig(bool optimize, int pixelLimited)
        {
        }

        public void SetAsCenterSceneTransformData()
        {
            Saver.SetAsCenterSceneTransformData();
        }

        /// <summary>
        /// Replaces the sun. Every directional light's GameObject is destroyed, but that
        /// destruction happens later in the frame. The existing `MonoVisionLight` component is
        /// removed immediately. A new "sunlight" object under `D3Root` then gets a light and a
        /// `MonoVisionLight` configured from the given data.
        /// </summary>
        internal MonoVisionLight SetSunlight(VisionLight sunlight)
        {
            var lights = GameObject.FindObjectsOfType<UnityEngine.Light>();

            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].type == UnityEngine.LightType.Directional)
                {
                    UnityEngine.Object.Destroy(lights[i].gameObject);
                }
            }
            var mvl = GameObject.FindObjectOfType<MonoVisionLight>();
            if (mvl)
                UnityEngine.Object.DestroyImmediate(mvl);//立即让他从内存中销毁
            GameObject go = new GameObject("sunlight");
            go.transform.SetParent(Data.D3Root);
            var l = go.AddComponent<UnityEngine.Light>();
            mvl = go.AddComponent<MonoVisionLight>();
            Data.SunLight = l;
            // The stored sun light ends up as the value returned by `RawComponent` for the new
            // component.
            Data.SunLight = VisionHelper.RawComponent<Light>(mvl);
            mvl.Deploy(sunlight);
            return mvl;
        }

        /// <summary>
        /// Destroys all directional light objects, which includes a sunlight made by `SetSunlight`,
        /// and clears the stored reference.
        /// </summary>
        internal void RemoveSunlight()
        {
            var lights = GameObject.FindObjectsOfType<UnityEngine.Light>();

            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].type == UnityEngine.LightType.Directional)
                {
                    UnityEngine.Object.Destroy(lights[i].gameObject);
                }
            }
            Data.SunLight = null;

        }

        internal void ApplyAutoSaveTimeConfig(float value)
        {
            AutoSaveTime = value;
        }

        /// <summary>
        /// False for a null or destroyed item, or when there is no editor data or selection list.
        /// </summary>
        internal bool SelectedObjectsContainsObject(MonoVisionItem item)
        {
            if (!item)
            {
                return false;
            }
            var vix = Data?.SelectedItems;
            return vix?.Contains(item) == true;
        }

        /// <summary>
        /// Orders canvases by ascending display index, which is the order `Flush` uses to number
        /// groups.
        /// </summary>
        public class SortMonoVisionCanvasByDisplayIndex : IComparer<MonoVisionCanvas>
        {
            public int Compare(MonoVisionCanvas x, MonoVisionCanvas y)
            {
                return x.DisplayIndex.CompareTo(y.DisplayIndex);
            }
        }

        /// <summary>
        /// Snapshot of an item's anchored position, local rotation and serialized data.
        /// </summary>
        struct LocalData
        {
            public Vector2 anchorPosition;
            public Vector3 LocalEulerAngles;
            public VisionItem SaveData;

            /// <summary>
            /// A null item gives an all-default snapshot. Only texts and images get saved data; any
            /// other item type logs a warning and keeps `SaveData` null.
            /// </summary>
            public static LocalData CreateFrom(MonoVisionItem mvi)
            {
                LocalData ld = new LocalData();
                if (mvi)
                {
                    ld.anchorPosition = mvi.Rect.anchoredPosition;
                    ld.LocalEulerAngles = mvi.transform.localEulerAngles;
                    if (mvi is MonoVisionText)
                    {
                        var txt = mvi as MonoVisionText;
                        ld.SaveData = SerializeHelper.SerializeClone(txt.Text);
                    }
                    else if (mvi is MonoVisionImage)
                    {
                        var img = mvi as MonoVisionImage;
                        ld.SaveData = SerializeHelper.SerializeClone(img.Image);
                    }
                    else
                    {
                        Debug.LogWarning("Unknow data readed..:" + mvi);
                    }
                }
                return ld;
            }
        }

        /// <summary>
        /// Success flag and message pair for a save result.
        /// </summary>
        struct SaveProjectResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
        }
    }
}
