/*
 * Builds the roots of the 3D and 2D scene trees and adds new objects under them. The constructor
 * attaches hidden, disabled components to the GameObjects tagged "3d" and "2d" and binds a root
 * node to each. Both tagged objects must exist when it runs.
 */
using UnityEngine;
using System;
public class SceneView : IDisposable
{
    public SceneObject Root;
    public SceneObject2D Root2D;

    public SceneView()
    {
        // FindGameObjectWithTag throws for a tag that is not defined. It returns null when no
        // object has the tag, and the AddComponent call then throws a NullReferenceException.
        invisibleSceneObject invisibleSceneTag = GameObject.FindGameObjectWithTag("3d").AddComponent<invisibleSceneObject>();
        invisibleSceneObject2D invisibleSceneTag2d = GameObject.FindGameObjectWithTag("2d").AddComponent<invisibleSceneObject2D>();

        Root = invisibleSceneTag.sceneObject = new SceneObject_Root();
        // The constructor of invisibleSceneObject2D has already set sceneObject to null through
        // Create2DObjs; this assignment replaces it with the 2D root.
        Root2D = invisibleSceneTag2d.sceneObject = new SceneObject_Root2D();
        invisibleSceneTag.enabled = false;
        // Only the 3D component is denied delete, duplicate, inspect, snap and transform in the
        // runtime editor; the 2D one keeps its defaults.
        invisibleSceneTag.CanDelete = invisibleSceneTag.CanDuplicate = invisibleSceneTag.CanInspect = invisibleSceneTag.CanSnap = invisibleSceneTag.CanTransform = false;
        invisibleSceneTag2d.enabled = false;
    }
    public void Dispose()
    {

    }

    private class SceneObject_Root : SceneObject
    {
        public override ITimeline GetTimelineObject() => null;
    }
    private class SceneObject_Root2D : SceneObject2D
    {
        public override ITimeline GetTimelineObject() => null;
    }
    /// <summary>
    /// Screen objects go under the 2D root; characters go under the 3D root in the overload below.
    /// </summary>
    internal void AddObject(SceneObjectScreen gameObject)
    {
        Root2D.Add(gameObject);
    }

    internal void AddObject(CharacterBehaviour gameObject)
    {
        Root.Add(gameObject);
    }

    internal class invisibleSceneObject : SceneObjectMono
    {

    }
    internal class invisibleSceneObject2D : SceneObjectScreen
    {
        protected override SceneObject2D Create2DObjs()
        {
            return null;
        }
    }
}
