/*
 * Tree node for 3D scene objects, each bound to the SceneObjectMono component it represents;
 * derived types supply their timeline. A separate static registry keeps timeline channels grouped
 * by type, so callers such as VAEditor can reach all channels of one type at once.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SceneObject : ISceneObject
{
    private List<SceneObject> m_Childs;
    public SceneObjectMono Root;

    public SceneObject()
    {
        m_Childs = new List<SceneObject>();
    }

    public List<SceneObject> Children { get { return m_Childs; } }

    /// <summary>
    /// obj must already carry its sceneObject. That node is pointed back at obj and appended here.
    /// obj's transform is moved under this node's component only when Root is set.
    /// </summary>
    internal void Add(SceneObjectMono obj)
    {
        SceneObject target_sceneObject = obj.sceneObject;
        target_sceneObject.Root = obj;
        if (Root)
        {
            obj.transform.SetParent(Root.transform);
        }
        m_Childs.Add(target_sceneObject);
    }

    public abstract ITimeline GetTimelineObject();

    /// <summary>
    /// Keyed by the compile-time T, not the channel's runtime type: a channel registered through
    /// Register&lt;Base&gt; is found only by GetChannels&lt;Base&gt;.
    /// </summary>
    private static Dictionary<System.Type, List<object>> channel_data = new Dictionary<System.Type, List<object>>();
    /// <summary>
    /// Removes one occurrence of the channel. An unknown type just gets an empty list.
    /// </summary>
    internal static void UnRegister<T>(T channel) where T : TimelineHierarchy_Chanel
    {
        System.Type type = typeof(T);
        if (!channel_data.ContainsKey(type)) {
            channel_data.Add(type, new List<object>());
        }
        if (channel_data[type].Contains(channel)) {
            channel_data[type].Remove(channel);
        }
    }
    /// <summary>
    /// Does not check for duplicates, so a channel registered twice stays listed until it is
    /// unregistered twice.
    /// </summary>
    internal static void Register<T>(T channel) where T : TimelineHierarchy_Chanel
    {
        System.Type type = typeof(T);
        if (!channel_data.ContainsKey(type))
        {
            channel_data.Add(type, new List<object>());
        }
        channel_data[type].Add(channel);
    }
    /// <summary>
    /// Builds a new array on each call. Returns null rather than an empty array when nothing is
    /// registered for T.
    /// </summary>
    public static T[] GetChannels<T>() where T : TimelineHierarchy_Chanel
    {
        System.Type type = typeof(T);
        if (channel_data.ContainsKey(type)&&channel_data[type].Count>0)
        {
            T[] result = new T[channel_data[type].Count];
            for (int counter = 0; counter < result.Length; counter++) {
                result[counter] = channel_data[type][counter] as T;
            }
            return result;
        }
        return null;
    }
}
