/*
 * Shows the window-control root only while the application state is TmpManage. Start hides it.
 * Each FixedUpdate compares the root's active state with that condition and calls the matching
 * static setter when the two differ.
 */
using UnityEngine;

public class VisionControlBoxGlobal :MonoUISingleton<VisionControlBoxGlobal > {
   [SerializeField]
   private GameObject root;
    public static void SetEnable()
    {
        singleton?.root.gameObject.SetActive(true);
    }
    public static void SetDisable()
    {
        singleton?.root.gameObject.SetActive(false);
    }
    protected void Start()
    {
        SetDisable();
    }
    private void FixedUpdate()
    {
        if(root.activeInHierarchy!= ShouldControlBoxVisible())
        {
            if(!root.activeInHierarchy)
            {
                SetEnable();
            }
            else
            {
                SetDisable();
            }
        }
    }
    bool ShouldControlBoxVisible()
    {
        return VisionApp.AppState == ApplicationState.TmpManage;
    }
}
