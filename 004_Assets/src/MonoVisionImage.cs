/*
 * Shows a VisionImage record as a RawImage on a canvas and keeps the two in step. SetVisionImage
 * pushes the record's size, texture (looked up by ImageCRC in VisionApp.assets), color, flip and,
 * if asked, location onto the component. Flush copies the on-screen state back into the record.
 * Record sizes are 1000 times the RectTransform sizeDelta, and flips are stored as negative uvRect
 * width or height. BeginRecord and EndRecord bracket a history entry of sizeDelta and transform;
 * Update closes it through UnlockSize when input 0 is released while lockSize is set.
 */
using System;
using Battlehub.Utils;
using UnityEngine;

public class MonoVisionImage : MonoVisionCanvasItem
{
    private UnityEngine.UI.RawImage display;

    public UnityEngine.UI.RawImage RawImage
    {
        get
        {
            // Unity's bool cast treats a destroyed component as false, so a stale cache is fetched
            // again instead of being returned.
            if (!(bool)(UnityEngine.Object)display)
            {
                display = base.GetComponent<UnityEngine.UI.RawImage>();
            }
            return display;
        }
    }

    public Vision.Module.VisionImage Image { get; private set; }

    private void Update()
    {
        if (UserInputUtility.GetUp(0) && lockSize)
        {
            UnlockSize();
        }
    }

    internal void ResetItem()
    {
        SetVisionImage(Image, true);
    }

    internal void SetVisionImage(Vision.Module.VisionImage img, bool syncLocation = true)
    {
        UnityEngine.Vector3 vector = base.transform.localPosition;
        vector.z = 0f;
        base.transform.localPosition = vector;
        // Later siblings draw on top in UGUI, so the item moves to the front; the name built below
        // then uses this new, last index.
        base.transform.SetAsLastSibling();
        // Image must be assigned before OnFlipChange and the name step, since both read it.
        Image = img;
        // SetSize divides by 1000: a record size of (500, 300) gives a sizeDelta of (0.5, 0.3).
        SetSize((UnityEngine.Vector2)img.Size);
        VisionManager.Assets.Image.ImageAsset result;
        if (VisionApp.assets.TryGetImageAsset(img.ImageCRC, out result))
        {
            RawImage.texture = (UnityEngine.Texture)result.Get();
        }
        else
        {
            // With no texture, OnFlipChange skips the wrap-mode step and only sets uvRect.
            RawImage.texture = null;
            UnityEngine.Debug.LogError((object)("vision app could not get image by ref crc :" + img.ImageCRC));
        }
        ((UnityEngine.UI.Graphic)RawImage).color = img.ImageColor;
        OnFlipChange();
        base.name = string.Format("Image{0} BY {1}", base.transform.GetSiblingIndex(), img.GroupIndex);
        if (syncLocation)
        {
            com.unity.localize.ClassesHelperForLocalize.FromData(base.transform, img.location);
        }
    }

    /// <summary>
    /// Keeps the current sizeDelta length but takes the texture's aspect ratio. For a 200x100
    /// texture, the direction is about (0.894, 0.447); with a sizeDelta of (0.3, 0.4), whose length
    /// is 0.5, the result is about (0.447, 0.224). Without a texture it falls back to the base
    /// result.
    /// </summary>
    protected override UnityEngine.Vector2 GetOriginScaleSize()
    {
        UnityEngine.Texture texture = RawImage.texture;
        if ((bool)(UnityEngine.Object)texture)
        {
            UnityEngine.Vector2 vector = new UnityEngine.Vector2(texture.width, texture.height);
            UnityEngine.Vector2 sizeDelta = Rect.sizeDelta;
            vector = vector.normalized;
            sizeDelta = vector * sizeDelta.magnitude;
            return sizeDelta;
        }
        return base.GetOriginScaleSize();
    }

    public void SetSize(UnityEngine.Vector2 value)
    {
        Rect.sizeDelta = value / 1000f;
    }

    public override void Flush()
    {
        Image.HierarchyIndex = base.transform.GetSiblingIndex();
        Image.location.ReadFromTransform(base.transform);
        // This is the inverse of SetSize, so a sizeDelta of (0.5, 0.3) is stored as (500, 300).
        Image.SizeDelta = Rect.sizeDelta * 1000f;
        Image.ImageColor = ((UnityEngine.UI.Graphic)RawImage).color;
        UnityEngine.Vector2 size = RawImage.uvRect.size;
        // The flip flags are read from the sign of uvRect, which OnFlipChange sets to plus or
        // minus 1.
        Image.HorizonFlip = size.x < 0f;
        Image.VerticalFlip = size.y < 0f;
    }

    public override UnityEngine.UI.MaskableGraphic GetGraphic()
    {
        return RawImage;
    }

    internal void SetHorizonFlip()
    {
        Image.HorizonFlip = !Image.HorizonFlip;
        OnFlipChange();
    }

    internal void SetVerticalFlip()
    {
        Image.VerticalFlip = !Image.VerticalFlip;
        OnFlipChange();
    }

    /// <summary>
    /// A uvRect width or height of -1 samples UVs from 0 to -1. Repeat wrapping turns that into a
    /// mirrored image, while Clamp would smear the edge pixels. For example, HorizonFlip true and
    /// VerticalFlip false give uvRect (0, 0, -1, 1).
    /// </summary>
    private void OnFlipChange()
    {
        if ((bool)(UnityEngine.Object)RawImage.texture)
        {
            if (Image.HorizonFlip || Image.VerticalFlip)
            {
                RawImage.texture.wrapMode = UnityEngine.TextureWrapMode.Repeat;
            }
            else
            {
                RawImage.texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;
            }
        }
        RawImage.uvRect = new UnityEngine.Rect(0f, 0f, Image.HorizonFlip ? (-1) : 1, Image.VerticalFlip ? (-1) : 1);
    }

    private void UnlockSize()
    {
        lockSize = false;
        EndRecord();
    }

    public override VirtualTransform GetObservationPoint()
    {
        return base.transform.GetComponentInParent<MonoVisionCanvas>().GetObservationPoint();
    }

    public override Vision.Module.MonoVisionItem Clone()
    {
        MonoVisionImage monoVisionImage = global::UnityEngine.Object.Instantiate<MonoVisionImage>(this, base.transform.parent);
        // The clone gets its own record from SerializeClone, and GenerateUid gives it a new uid,
        // so its GetUid differs from the original's.
        monoVisionImage.Image = SerializeHelper.SerializeClone<Vision.Module.VisionImage>(this.Image);
        // The texture is instantiated as well, so wrap-mode changes made by the clone's flips do
        // not alter the original's texture object.
        monoVisionImage.RawImage.texture = global::UnityEngine.Object.Instantiate<UnityEngine.Texture>(this.RawImage.texture);
        monoVisionImage.Image.GenerateUid("image_");
        return monoVisionImage;
    }

    internal override void BeginRecord()
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(Rect, Strong.PropertyInfo((System.Linq.Expressions.Expression<Func<RectTransform, UnityEngine.Vector2>>)((RectTransform item) => item.sizeDelta), "monoimg_item_rect"));
        VisionApp.History.BeginRecordTransform(base.transform);
    }

    internal override void EndRecord()
    {
        // Uses the same sizeDelta property and key as BeginRecord, and closes the value, the
        // transform and the record in reverse order of opening.
        VisionApp.History.EndRecordValue(Rect, Strong.PropertyInfo((System.Linq.Expressions.Expression<Func<RectTransform, UnityEngine.Vector2>>)((RectTransform item) => item.sizeDelta), "monoimg_item_rect"));
        VisionApp.History.EndRecordTransform(base.transform);
        VisionApp.History.EndRecord();
    }

    public override string GetUid()
    {
        return Image.uid;
    }
}
