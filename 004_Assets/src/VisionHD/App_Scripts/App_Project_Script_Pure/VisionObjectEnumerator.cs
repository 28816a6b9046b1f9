/*
 * Finds vision items in the loaded scene by uid. Flat items are collected into a per-frame
 * dictionary on the first lookup after LateUpdate clears it, so every lookup in one frame shares
 * one snapshot. 3D items are found by a fresh scan on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using Vision.Module;

public class VisionObjectEnumerator : Common.MonoSingleton<VisionObjectEnumerator>
{


    public static MonoVisionItem GetMVI(string uid)
    {
        return I.GetItem(uid);
    }

    public static T GetMVI3D<T>(string uid) where T : MonoVisionItem3D
    {

        return I.GetItem3D<T>(uid);
    }

    /// <summary>
    /// Scans every loaded T on each call, with no caching, and returns the first whose GetUID
    /// equals uid, or null when none does.
    /// </summary>
    private T GetItem3D<T>(string uid) where T : MonoVisionItem3D
    {
        var res = FindObjectsOfType<T>();
        for (int i = 0; i < res.Length; i++)
        {
            if(string.Equals( uid , res[i].GetUID()))
            {
                return res[i];
            }
        }
        return default(T);
    }

    /// <summary>
    /// Holds this frame's uid-to-item snapshot. It is empty until the first GetItem call of a
    /// frame.
    /// </summary>
    Dictionary<string, MonoVisionItem> items = new Dictionary<string, MonoVisionItem>();

    MonoVisionItem GetItem(string uid)
    {
        // An empty dictionary is taken to mean "not built this frame". A scene with no items is
        // scanned again on every call.
        if (items.Count == 0)
        {
            BuildItems();
        }
        return items.ContainsKey(uid) ? items[uid] : null;
    }

    private void BuildItems()
    {
        var vis = FindObjectsOfType<MonoVisionItem>();
        for (int i = 0; i < vis.Length; i++)
        {
            HandleItem(vis[i]);
        }
    }

    /// <summary>
    /// Each of the four handled subtypes takes its uid from a different member. Other types are
    /// skipped. Dictionary.Add throws if two items share a uid.
    /// </summary>
    void HandleItem(MonoVisionItem mvi)
    {
        if (mvi is MonoVisionImage)
        {
            var mv = mvi as MonoVisionImage;
            items.Add(mv.Image.uid, mv);
        }
        else if (mvi is MonoVisionText)
        {
            var mv = mvi as MonoVisionText;
            items.Add(mv.Text.uid, mv);
        }
        else if (mvi is MonoVisionSVG)
        {
            var mv = mvi as MonoVisionSVG;

            items.Add(mv.Shape.uid, mv);
        }
        else if (mvi is MonoVisionVideo)
        {
            var mv = mvi as MonoVisionVideo;
            items.Add(mv.GetUid(), mv);
        }
    }

    /// <summary>
    /// Emptying the cache after each frame makes the next lookup rescan, so items added or removed
    /// in between are seen.
    /// </summary>
    private void LateUpdate()
    {
      
        ClearAllCollection();
    }

    void ClearAllCollection()
    {
        items.Clear();
    }
}
