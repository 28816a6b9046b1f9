/*
 * Component with only an empty constructor, so it has no behavior.
 */
using UnityEngine;
using static VisionApp;
using CalraRio.Unity;
public class demo_downloadFile : MonoBehaviour
{
    public demo_downloadFile()
    {
    }
}
