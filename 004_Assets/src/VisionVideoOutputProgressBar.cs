/*
 * Progress dialog for video output, driven by static calls on one instance. The instance registers
 * itself in Start and then hides itself, and the static calls do nothing once it has been
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisionVideoOutputProgressBar : MonoBehaviour
{
    public Button closeBtn, CancelBtn;
    public Slider progress;
    public Text logTxt, processTxt;

    static VisionVideoOutputProgressBar single;

    // Start is called before the first frame update
    void Start()
    {
        single = this;
        this.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        single = null;
    }
    public static void SetOn()
    {
        single?.gameObject.SetActive(true);
    }

    public static void SetOff()
    {
        single?.gameObject.SetActive(false);
    }

    public static void ResetProgress()
    {
        SetString("Video output handling...");
        UpdateValue(0, "准备中");
        
    }

    public static void SetString(string value)
    {
        if (single)
        {
            single.logTxt.text = value;
        }
    }
    public static void UpdateValue(float progress, string append)
    {
        single?.updateValue(progress, append);
    }

    private void updateValue(float progress,string append)
    {
        this.progress.value = progress;
        // The percentage follows the caller's text directly: "Encoding " with 0.5 gives "Encoding
        // 50.00%".
        this.processTxt.text = append + (progress * 100).ToString("F") + "%";
    }
}
