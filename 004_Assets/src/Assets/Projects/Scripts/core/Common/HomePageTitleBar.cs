/*
 * Title bar that shows the app version and calls VisionApp.DragWindow while the mouse is over it,
 * the left button is held, and UserInputUtility.MouseSpeedf is above 0.25.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity;

public class HomePageTitleBar : UserDetectable
{
    public Text titleText;

    void Start()
    {
        titleText.text = $"{VisionApp.Version.ToString()}";
    }

    void Update()
    {
        if (MouseOn && Input.GetMouseButton(0) && UserInputUtility.MouseSpeedf > 0.25f)
        {
            VisionApp.DragWindow();
        }
    }
}
