/*
 * Shows a full-screen wait indicator through static calls on one live instance. That instance
 * registers itself in Awake and clears itself on destroy, and with no instance the calls do
 * nothing and IsOn is false. Turning it on makes the canvas group opaque, sets the text, turns on
 * the operate mask and starts the spinner; turning it off reverses this.
 */
using SerializeField = UnityEngine.SerializeField;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadingBlock : MonoBehaviour
{
    public static bool IsOn => singleton && singleton.isOn;
    [SerializeField] CanvasGroup alpha;
    [SerializeField] Image Rotater;
    [SerializeField] TextMeshProUGUI text;
    static LoadingBlock singleton;

    bool isOn = false;

    float SetOnTime;

    void Awake()
    {
        singleton = this;
    }

	void Start()
    {
        this.TurnOff();
    }

    void Update()
    {
        if (isOn)
        {
            // The spinner makes one turn per second from the moment it was shown: 0.25 s after
            // SetOn it is at 90 degrees.
            Rotater.transform.localRotation = Quaternion.Euler(0, 0, (Time.time - SetOnTime) * 360);
        }

    }

    void OnDestroy()
    {
        singleton = null;
    }

    public static void SetOn(string text = "请稍后...")
    {
        singleton?.TurnOn(text);
    }

    public static void SetText(string text)
    {
        singleton?.setText(text);
    }

    public static void SetOff(string caller = "")
    {
        singleton?.TurnOff(caller);
    }

    void TurnOn(string text)
    {
        this.text.text = text;
        SetOnTime = Time.time;
        isOn = true;
        alpha.alpha = 1;
        EditorOperateMask.SetON();
    }

    void setText(string text)
    {
        this.text.text = text;
    }

    void TurnOff(string caller = "")
    {
        isOn = false;
        alpha.alpha = 0;
        EditorOperateMask.SetOFF();
    }
}
