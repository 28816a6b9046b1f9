/*
 * Holds selection state as auto-properties with no logic tying them together. For example, setting
 * objects does not update activeObject, instanceIDs or the other properties.
 */
using UnityEngine;
public class VESelection
{
    /// <summary>
    /// A public delegate field, not an event, so any holder can invoke or replace it; this class
    /// never calls it.
    /// </summary>
    public System.Action selectionChanged;

    public VESelection()
    {
    }

    public Object[] objects { get; set; }
    public int activeInstanceID { get; set; }
    public Object activeContext { get; }
    public Object activeObject { get; set; }
    public GameObject activeGameObject { get; set; }
    public GameObject[] gameObjects { get; }

    public Transform activeTransform { get; set; }
    public Transform[] transforms { get; }
    public int[] instanceIDs { get; set; }
    public string[] assetGUIDs { get; }

    public bool Contains(Object obj)
    {
        return false;
    }
    public bool Contains(int instanceID)
    {
        return false;
    }

    public Object[] GetFiltered(System.Type type, SelectionMode mode)
    {
        return null;
    }
    public T[] GetFiltered<T>(SelectionMode mode)
    {
        return null;
    }
    public Transform[] GetTransforms(SelectionMode mode)
    {
        return null;
    }



    public void SetActiveObjectWithContext(Object obj, Object context)
    {
    }


    /// <summary>
    /// Flag-style values that can be combined bitwise. Editable and OnlyUserModifiable share the
    /// value 8 and are interchangeable.
    /// </summary>
    public enum SelectionMode
    {
        Unfiltered = 0,
        TopLevel = 1,
        Deep = 2,
        ExcludePrefab = 4,
        Editable = 8,
        OnlyUserModifiable = 8,
        Assets = 16, 
        DeepAssets = 32
    }
}
