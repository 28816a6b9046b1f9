/*
 * Gives each derived panel type a static instance set to the last one awakened.
 */
using UnityEngine;

public abstract class EditorPanel<T> : EditorPanel where T : EditorPanel<T>
{
    public static T instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this as T;
    }





}
