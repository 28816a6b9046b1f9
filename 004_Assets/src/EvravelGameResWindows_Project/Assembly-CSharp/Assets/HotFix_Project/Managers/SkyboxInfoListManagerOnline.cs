/*
 * Skybox list component that holds a catalogue address and a page address with fixed query values.
 * The Obsolete attribute with error set to true makes any use of the type a compile error. Start
 * calls Redraw, which only builds the page address string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete("",true)]
public class SkyboxInfoListManagerOnline : MonoBehaviour
{
    string categoryDes = "http://www.resource-host.example/client/resource/fsvs-skybox/taxonomy";
    string pageDes = "http://www.resource-host.example/client/resource/fsvs-skybox?catid=0&page=1&pagesize=20";
    [SerializeField]
    LimitedPanel Container;
    Stack<GameObject> objectPool;
    private void Start()
    {
        Redraw();
    }
    private void Redraw()
    {
        GetCurrentPageDescriptions();
    }
    private string GetCurrentPageDescriptions()
    {
        string description = string.Format(pageDes);
        return description;
    }
}
