/*
 * Measures the gap between releasing button 0 and pressing it again, and shows both the latest gap
 * and the smallest gap seen so far in a TMP text each frame.
 */
using TMPro;
using UnityEngine;

public class Demo_TestDoubleClick : MonoBehaviour
{
    [SerializeField]
    TMP_Text txt;
    /// <summary>
    /// ts starts at 9999, so any realistic first gap becomes the minimum.
    /// </summary>
    float ts = 9999, timer;
    float tls = 9999;

    private void Start()
    {
        if (!txt)
        {
            txt = FindObjectOfType<TMP_Text>();
        }
    }

    private void Update()
    {
        if (UserInputUtility.GetUp(0))
        {
            timer = Time.time;
        }

        if (UserInputUtility.GetDown(0))
        {
            tls = Time.time - timer;
            if (tls < ts)
            {
                ts = tls;
            }
        }

        txt.text = $"Spacing.\t:{tls.ToString("F")}" +
                   $"\t:{ts.ToString("F")}";
    }

    private void SetText(string v)
    {
        timer = Time.time + 1;
        txt.text = v;
    }
}
