/*
 * Base component for 3D scene objects, exposed to the runtime editor and able to supply properties
 * for a panel. On Start it adds colliders to child renderers that lack them. VAEditor calls
 * OnSelect with true or false as the runtime selection changes.
 */
using UnityEngine;

public class SceneObjectMono : Battlehub.RTCommon.ExposeToEditor, IPropertiesProvider
{
    /// <summary>
    /// Tree node this component belongs to; SceneObject.Add expects it to be set before the
    /// component is added.
    /// </summary>
    internal SceneObject sceneObject;
    public string PannelIdentity => "SceneObjectMono";

    /// <summary>
    /// Overrides must call base.Start to keep the collider step.
    /// </summary>
    protected virtual void Start()
    {
        TryFixColliders();
    }

    /// <summary>
    /// Adds a MeshCollider to the GameObject of each active renderer that has no collider, this
    /// object's own included. Skinned mesh renderers get none.
    /// </summary>
    private void TryFixColliders()
    {
        var rendererChilds = transform.GetComponentsInChildren<Renderer>();
        for (int counter = 0; counter < rendererChilds.Length; counter++) {
            if (rendererChilds[counter] is SkinnedMeshRenderer) {
                continue;
            }
            if (!rendererChilds[counter]) {
                continue;
            }
            if (!rendererChilds[counter].GetComponent<Collider>())
            {
                rendererChilds[counter].gameObject.AddComponent<MeshCollider>();
            }
        }
    }

    public virtual void OnSelect(bool value) { }
    public virtual IProperty[] GetProperties()
    {
        return new IProperty[] { };
    }
    public void OnPropertiesPanelActive()
    {

    }

    public void OnPropertiesPanelDeactive()
    {

    }
}
