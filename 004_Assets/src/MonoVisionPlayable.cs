/*
 * Ties a VisionPlayable record to a 3D object. SetData stores the record and then tries to build
 * an AnimateController, tagging it with the record's uid. LoadData writes the record's location
 * and Size onto the transform, and Flush reads them back. When enabled in edit mode, it fills
 * Colliders with mesh colliders for child renderers that have none.
 */
using Battlehub.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 带有播放逻辑的组件
/// </summary>
public class MonoVisionPlayable : MonoVisionItem3D
{
    public VisionPlayable Data { get; private set; }
    public AnimateController Controller { get; private set; }

    private void OnEnable()
    {
        if (VisionApp.AppState == ApplicationState.Edit)
        {
            checkColliders();
        }
    }

    private void checkColliders()
    {
        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        // Starts from the colliders already listed, so entries from earlier calls are kept.
        List<Collider> cols = new List<Collider>();
        if (Colliders != null)
        {
            cols.AddRange(Colliders);
        }
        foreach (MeshRenderer meshRenderer in mrs)
        {
            // Only renderers with no collider and a readable additionalVertexStreams mesh get one;
            // other plain meshes are left without.
            if (!(bool)(UnityEngine.Object)meshRenderer.GetComponent<Collider>() && (bool)(UnityEngine.Object)meshRenderer.additionalVertexStreams && meshRenderer.additionalVertexStreams.isReadable)
            {
                cols.Add(VisionHelper.RawComponent<MeshCollider>(meshRenderer));
            }
        }
        foreach (SkinnedMeshRenderer smr in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (!smr.GetComponent<Collider>())
            {
                MeshCollider meshCollider = VisionHelper.RawComponent<MeshCollider>(smr);
                // A sharedMesh that is already set is kept; otherwise the skinned renderer's
                // shared mesh is used.
                if (!meshCollider.sharedMesh)
                {
                    meshCollider.sharedMesh = smr.sharedMesh;
                }
                meshCollider.convex = true;
                cols.Add(meshCollider);
            }
        }
        Colliders = cols.ToArray();
    }

    public void SetData(VisionPlayable playable)
    {
        Data = playable;
        // This must run after Data is set, because TestAnimationStates tags the controller through
        // GetUID, which reads Data.uid.
        TestAnimationStates();
    }

    /// <summary>
    /// Returns null, and leaves Controller null, when TryCreateController produces no controller;
    /// the uid is set only on success.
    /// </summary>
    public AnimateController TestAnimationStates()
    {
        AnimateController.TryCreateController(this, out AnimateController controller);
        Controller = controller;
        if ((bool)(UnityEngine.Object)controller)
        {
            Controller.UID = GetUID();
        }
        return controller;
    }

    public override void Flush()
    {
        try
        {
            Data.location.ReadFromTransform(base.transform);
            Data.Size = base.transform.localScale;
        }
        catch (Exception t)
        {
            Debug.LogError(t);
        }
    }

    internal void LoadData()
    {
        Data.location.WriteToTransform(base.transform);
        // The record's Size is applied as the local scale, which is the same value Flush reads
        // back.
        base.transform.localScale = Data.Size;
    }

    public override string GetUID()
    {
        return Data.uid;
    }
}
