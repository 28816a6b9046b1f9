/*
 * Turns a video file path into a video object on the editor timeline, or refreshes an existing
 * video component from a new file. InsertVideoFile runs its steps in order: probe the file for
 * width, height and frame rate; instantiate the video prefab; attach the data; hand the object to
 * the editor; add a play clip; and register the object with the history. UpdateVideoFile reuses
 * the same probing step on a component that already exists.
 */
using CalraRio.Unity;
using ffmpeg.Data;
using Vision.Module;
using UnityEngine;
using ffmpeg;
public class MultiMediaInsertOption
{
    internal static void InsertVideoFile(string videofile)
    {
        VisionVideo data = CreateVideoDataByVideoFile(videofile);
        MonoVisionVideo obj = CreateVideoComponent();
        obj.SetVideoInfo(data, false);
        VisionApp.Editor.BuildNewVideo(obj);
        AddPlayVideoEvent(obj);
        TimeLineObject[] l = new TimeLineObject[] { obj };
        VisionApp.History.RegisterCreatedObjects(l);
    }
    private static void AddPlayVideoEvent(MonoVisionVideo duplicate)
    {
        // The play clip is built from the first entry of GetSpecialAnimations, so an empty result
        // fails here.
        VisionAnimateInfo playVideoAnimInfo = VisionAnimationSystem.GetAnimateInfo(duplicate.GetSpecialAnimations()[0]);
        VisionAnimationSystem.AddAnimationClip(duplicate, playVideoAnimInfo);
    }

    private static VisionVideo CreateVideoDataByVideoFile(string videofile)
    {
        videoInfoSimple info = AudioMixTools.GetSimpleVideoInfo(videofile);
        // A file the probe cannot read is rejected with InvalidDataException, and the media info
        // text becomes its message.
        if (info == null) throw new System.IO.InvalidDataException(AudioMixTools.GetMediaInfo(videofile));
        MultiMedia md5info = MediaManager.GetMediaInfo(videofile);
        return new VisionVideo()
        {
            mediaName = md5info.md5,
            Source = { width = info.width, height = info.height, fps = info.FPS },
            SizeDelta = new Vector2(info.width, info.height)
        };
    }

    private static MonoVisionVideo CreateVideoComponent()
    {
        var o = GameObject.Instantiate(VisionResourceUtility.Prefab_Video);
        return o;
    }

    internal static void UpdateVideoFile(string videofile, MonoVisionVideo video)
    {
        var _data = CreateVideoDataByVideoFile(videofile);
        video.SetVideoInfo(_data, false);
    }
}
