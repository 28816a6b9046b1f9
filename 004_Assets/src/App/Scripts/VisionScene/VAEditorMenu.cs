/*
 * Hooks the back-home button to VisionApp.LoadHomePage when the menu starts.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity;

public class VAEditorMenu : MonoBehaviour
{
    [SerializeField]
    private Button BackHome;
    [SerializeField]
    private Button Save;
    [SerializeField]
    private Button Setting;
    [SerializeField]
    private Button Undo;
    [SerializeField]
    private Button Redo;
    [SerializeField]
    private Button Preview;
    [SerializeField]
    private Button Output;
    // Start is called before the first frame update
    void Start()
    {
        BackHome.onClick.AddListener(TryLoadHomePage);
    }

    private void TryLoadHomePage()
    {
        VisionApp.LoadHomePage();
    }
}
