/*
 * Loads the editor through VisionApp.LoadEditor whenever Escape is pressed.
 */
using UnityEngine;
public class Demo_EscToEditor : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            VisionApp.LoadEditor();
        }
    }
}
