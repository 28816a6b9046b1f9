/*
 * Writes the string passed to Debug, such as a button name, to the Unity console.
 */
using UnityEngine;
public class DebugButtonName : MonoBehaviour
{
    public void Debug(string buttonName){
        UnityEngine.Debug.Log(buttonName);
    }


}
