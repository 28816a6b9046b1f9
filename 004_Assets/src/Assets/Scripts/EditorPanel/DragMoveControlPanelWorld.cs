/*
 * Declares a MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class DragMoveGraphicWorld : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
