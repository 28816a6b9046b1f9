/*
 * An editor panel type that adds nothing to EditorPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio;

public class ObjectListPanel : EditorPanel<ObjectListPanel>
{
}
