/*
 * Screen-space counterpart of SceneObject: a tree of 2D nodes, each bound to the SceneObjectScreen
 * it represents, without a channel registry.
 */
using System.Collections.Generic;
using UnityEngine;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
public abstract class SceneObject2D : ISceneObject
{
    private List<SceneObject2D> m_Childs;
    public SceneObjectScreen Root;

    public SceneObject2D()
    {
        m_Childs = new List<SceneObject2D>();
    }

    public List<SceneObject2D> Children { get { return m_Childs; } }

    /// <summary>
    /// Same steps as SceneObject.Add: the child node's Root becomes obj, and the node is appended.
    /// obj's transform is reparented only when this node has a Root.
    /// </summary>
    internal void Add(SceneObjectScreen obj)
    {
        SceneObject2D target_sceneObject = obj.sceneObject;
        target_sceneObject.Root = obj;
        if (Root)
        {
            obj.transform.SetParent(Root.transform);
        }
        m_Childs.Add(target_sceneObject);
    }

    public abstract ITimeline GetTimelineObject();
}
