/*
 * Drives one scene canvas and links it to its VisionCanvas data. It keeps its children inside a
 * 1920 by 1080 local area, adds the visibility controller on Start, can place itself in front of
 * the main camera, and writes its transform back to the data on Flush. Cloning copies the canvas
 * object, removes the copied child items, rebuilds them from clones of the originals and gives the
 * copied data a new uid. A click selects the canvas only when more than five frames have passed
 * since the last manual select.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vision.Module;

public class MonoVisionCanvas : MonoVisionCanvasItem
{

    public VisionCanvas canvas { get; private set; }
    public bool CanInterrupt { get; set; }
    public int DisplayIndex { get=>canvas.GroupIndex; set => canvas.GroupIndex = value; }
    private MonoVisionCanvasVisible visibleControl;
    private void FixedUpdate()
    {
        // Clamps only on frames whose count is a multiple of three, holding each child's local x
        // to -960..960 and y to -540..540; for example, an x of 1200 becomes 960.
        if((Time.frameCount % 3) == 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform t = transform.GetChild(i) as RectTransform;
                Vector3 pos = t.localPosition;
                pos.x = Mathf.Clamp(pos.x,-960,960);
                pos.y = Mathf.Clamp(pos.y,-540,540);
                t.localPosition = pos;
            }
        } 
    }
    protected override void Start()
    { 
        visibleControl = this.gameObject.AddComponent<MonoVisionCanvasVisible>();
        visibleControl.Init(this);
    }

    internal void SetVisionCanvas(VisionCanvas canvas)
    {

        // Moving the canvas to the last sibling makes it render after its siblings, and the name
        // comes from the group index, for example Canvas 2.
        transform.SetAsLastSibling();
        this.canvas = canvas;
        transform.localScale = Vector3.one;
        name = string.Format("Canvas {0}", canvas.GroupIndex);
        CanInterrupt = true;

    }

    internal void SetVisionCanvasOnly(VisionCanvas canvas)
    {
        this.canvas = canvas;
    }

    internal VisionCanvas GetCanvasItem()
    {
        if(this.MarkAsDestroyed)
        {
            return null;
        }
        return this.canvas;
    }

    internal void AlignToCurrentView()
    {
        Transform tCamera = (UnityEngine.Camera.main.transform);
        // Puts the canvas 0.94 units along the camera's forward, then turns the canvas's forward
        // to point away from the camera.
        transform.position = tCamera.position + tCamera.transform.forward * 0.94f;
        transform.LookAt(tCamera);
        transform.forward = -transform.forward;
    }

    public override void Flush()
    {
        canvas.location.ReadFromTransform(this.transform);
    }

    public override VirtualTransform GetObservationPoint()
    {
        VirtualTransform vt = VirtualTransform.FromTransform(transform);
        // Returns a viewpoint 0.94 units back along the canvas's forward, the same offset
        // AlignToCurrentView uses.
        vt.Position = vt.Position - transform.forward * 0.94f;
        return vt;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (VisionApp.Editor.Data.CanvasDatas.Contains(this))
        {
            VisionApp.Editor.Data.CanvasDatas.Remove(this);
        }
    }

    public override MaskableGraphic GetGraphic()
    {
        return GetComponent<MaskableGraphic>();
    }

    public override MonoVisionItem Clone()
    {
        // Instantiate copies the whole hierarchy, so every copied non-canvas item is destroyed
        // first. The source's own items are then cloned one by one and reparented, with scale set
        // to 1000 and their anchored position and angles restored.
        MonoVisionCanvas c =  GameObject.Instantiate(this,transform.parent);

        MonoVisionItem[] mvis = c.GetComponentsInChildren<MonoVisionItem>(true);
        for (int i = 0; i < mvis.Length; i++)
        {
            if (!(mvis[i] is MonoVisionCanvas))
            {
                UnityEngine.Object.DestroyImmediate(mvis[i].gameObject);
            }
        }

        mvis = this.transform.GetComponentsInChildren<MonoVisionItem>(true);
        for (int i = 0; i < mvis.Length; i++)
        {
            if (!(object.ReferenceEquals( mvis[i],this)) && !(mvis[i] is MonoVisionCanvas))
            {
                MonoVisionItem cmp = mvis[i].Clone();
                Vector2 pos = (cmp.transform as RectTransform).anchoredPosition;
                Vector3 eule = cmp.transform.localEulerAngles;
                cmp.transform.SetParent(c.transform);
                cmp.transform.localScale = Vector3.one * 1000;
                cmp.transform.localPosition = Vector3.zero;
                (cmp.transform as RectTransform).anchoredPosition = pos;
                cmp.transform.localEulerAngles = eule;
            }
        }
        UnityEngine.Debug.Log("All Properties clone.");
        // The data is deep-copied through serialization and given a fresh uid with the canvas_
        // prefix, so the clone does not share identity with the source.
        c.canvas = SerializeHelper.SerializeClone(this.canvas);
        c.canvas.GenerateUid("canvas_");
        return c;
    }

    internal void ClearColor()
    {
        Graphic gr = this.GetComponent<Graphic>() ;
        if(gr)
        {
            Color c = gr.color;
            c.a = 0;
            gr.color = c;
        }
    }

    internal void DrawColor()
    {
        Graphic gr = this.GetComponent<Graphic>();
        if(gr)
        {
            if(canvas.FillBackGround)
            {
                Color c = canvas.BackgroundColor;
                c.a = canvas.BackgroundAlpha;
                gr.color = c;
            }else
            {
                this.ClearColor();
            }
        }else
        {
            UnityEngine.Debug.LogWarning(name + " set color but there is no graphic item");
        }
    }

    public override string GetUid()
    {
        return canvas.uid;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Clicking the canvas that is already the current selection only updates that selection.
        if(ReferenceEquals(this,VisionApp.Editor.Data.CurrentSelect))
        {
            VisionApp.Selecter.UpdateSelect(this);
            return;
        }

        if (ShouldCanvasBeSelected())
        {
            VisionApp.Selecter?.ManaulSelect(this);
        }
        else
        {
            VisionApp.Selecter.UpdateSelect(this);
        }
    }
    private bool ShouldCanvasBeSelected()
    {
        // True when more than five frames separate now from the last manual select; for example,
        // after a select at frame 100, a click at frame 103 only updates the selection.
        return Mathf.Abs(VisionApp.Selecter.ManaulSelectFrameCount - Time.frameCount) > 5;
    }

}
