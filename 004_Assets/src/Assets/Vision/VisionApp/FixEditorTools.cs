using UnityEngine;

/// <summary>
/// Holds only empty Start and Update messages.
/// </summary>
public class FixEditorTools : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
