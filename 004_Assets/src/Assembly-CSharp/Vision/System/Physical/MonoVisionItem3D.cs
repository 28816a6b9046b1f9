/*
 * Abstract editor-exposed 3D item that requires a Flush step and a UID.
 */
using Battlehub.RTCommon;

public abstract class MonoVisionItem3D : ExposeToEditor
{
    public abstract void Flush();
    public abstract string GetUID();
}
