/*
 * Records a Transform's state at the moment the constructor runs. Vectors, quaternions and
 * matrices are value types, so they are copies that do not follow later changes. parent and root,
 * however, are references to live Transform objects. Setters change only the snapshot and keep
 * nothing consistent: setting position does not update localPosition or the matrices. Reading
 * hasChanged here does not reset the flag on the transform.
 */
using UnityEngine;

public struct TransformSnapshot
{
    public TransformSnapshot(Transform origin)
    {
        localPosition = origin.localPosition;
        eulerAngles = origin.eulerAngles;
        localEulerAngles = origin.localEulerAngles;
        right = origin.right;
        up = origin.up;
        forward = origin.forward;
        rotation = origin.rotation;
        position = origin.position;
        localRotation = origin.localRotation;
        parent = origin.parent;
        worldToLocalMatrix = origin.worldToLocalMatrix;
        localToWorldMatrix = origin.localToWorldMatrix;
        root = origin.root;
        childCount = origin.childCount;
        lossyScale = origin.lossyScale;
        hierarchyCapacity = origin.hierarchyCapacity;
        hierarchyCount = origin.hierarchyCount;
        localScale = origin.localScale;
        hasChanged = origin.hasChanged;
    }
    public Vector3 localPosition
    {
        get;
        set;
    }
    public Vector3 eulerAngles
    {
        get;
        set;
    }
    public Vector3 localEulerAngles
    {
        get;
        set;
    }
    public Vector3 right
    {
        get;
        set;
    }
    public Vector3 up
    {
        get;
        set;
    }
    public Vector3 forward
    {
        get;
        set;
    }
    public Quaternion rotation
    {
        get;
        set;
    }
    public Vector3 position
    {
        get;
        set;
    }
    public Quaternion localRotation
    {
        get;
        set;
    }
    public Transform parent
    {
        get;
        set;
    }
    /// <summary>
    /// Get-only properties like this one can be assigned only in the constructor.
    /// </summary>
    public Matrix4x4 worldToLocalMatrix
    {
        get;
    }
    public Matrix4x4 localToWorldMatrix
    {
        get;
    }
    public Transform root
    {
        get;
    }
    public int childCount
    {
        get;
    }
    public Vector3 lossyScale
    {
        get;
    }
    public bool hasChanged
    {
        get;
        set;
    }
    public Vector3 localScale
    {
        get;
        set;
    }
    public int hierarchyCapacity
    {
        get;
        set;
    }
    public int hierarchyCount
    {
        get;
    }
    /// <summary>
    /// Every field is zero or null. rotation and localRotation are then (0,0,0,0), not the identity
    /// quaternion.
    /// </summary>
    public static TransformSnapshot Empty => default;
}
