/*
 * Describes an animation type for menus and for saving: its full type name, display name, group
 * and thumbnail sprite. The public constructors look up the thumbnail in VisionApp.Para under the
 * type's full name, and on failure they log the error and leave it null. Create builds a minimal
 * record for an existing clip with group "SE" and skips the thumbnail lookup.
 */
using LitJson;
using System;
using UnityEngine;
using Vision.Module;

public class VisionAnimateInfo
{
    internal string DisplayName { get; private set; }
    internal string AnimateName { get; private set; }
    internal Type AnimateType { get; private set; }
    public Sprite thumbnail { get; private set; }
    public string GroupName { get; private set; }
    public VisionAnimateInfo(Type anim, string displayName, string groupName)
    {
        this.GroupName = groupName;
        AnimateType = anim;
        DisplayName = displayName;
        AnimateName = anim.FullName;
        TryGetThumbnail();
    }
    private VisionAnimateInfo() { }
    public VisionAnimateInfo(string animName, string displayName)
    {
        AnimateName = animName;
        DisplayName = displayName;
        // Resolves the name through the system's cached lookup. AnimateType stays null when the
        // name does not resolve.
        AnimateType = VisionAnimationSystem.GetTypeByName(animName);
        TryGetThumbnail();
    }
    private void TryGetThumbnail()
    {
        try
        {
            thumbnail = VisionApp.Para[AnimateName].To<Sprite>();
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("无法加载动画对应的缩略图:{0} ]]]]]]", AnimateName);
            Debug.LogException(e);
            thumbnail = null;
        }
    }
    public static VisionAnimateInfo Create(IYieldableAnimateClip anim, string displayName)
    {
        Type animType = anim.GetType();
        return new VisionAnimateInfo
        {
            GroupName = "SE",
            AnimateType = animType,
            DisplayName = displayName,
            AnimateName = animType.FullName,
        };
    }
}
