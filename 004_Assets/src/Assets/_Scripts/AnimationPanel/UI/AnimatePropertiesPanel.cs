/*
 * Shows and edits the duration and delay of one AnimateInfo, and can copy either value to every
 * animation. A static instance set in Start lets other code open the panel through SetOn, which
 * places it beside a given row, stores the animation and copies its values into the input fields.
 * SetOff clears the stored animation and hides the panel. An edit is written back to the stored
 * animation when its input field finishes editing, and Update hides the panel whenever no
 * animation is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatePropertiesPanel : MonoBehaviour
{

    [SerializeField]
    private InputField duration;

    [SerializeField]
    private InputField delay;



    [SerializeField]
    private Button ApplyDutationToAll;

    [SerializeField]
    private Button ApplyDelayToAll;

    [SerializeField]
    private Button ChangeAnimate;

    [SerializeField]
    private Button DeleteAnimate;

    

    /// <summary>
    /// Instance used by the static SetOn and SetOff. It is null before Start and after OnDestroy,
    /// and in those cases both calls do nothing.
    /// </summary>
    private static AnimatePropertiesPanel single;

    private AnimateInfo Animate;

    // Start is called before the first frame update
    void Start()
    {
        single = this;
        duration.text = 1.ToString();
        delay.text = 0.ToString();
        setOff();
        RegisterEvent();
    }

    private void OnDestroy()
    {
        single = null;
        UnRegisterEvent();
    }

    private void UnRegisterEvent()
    {
        duration.onEndEdit.RemoveListener(EndEditDuration);
        delay.onEndEdit.RemoveListener(EndEditDelayValue);

        ApplyDutationToAll.onClick.RemoveListener(AppleDurationToAll);
        ApplyDelayToAll.onClick.RemoveListener(AppleDelayToAll);

        ChangeAnimate.onClick.RemoveListener(ChangeAnimateForCurrent);
        DeleteAnimate.onClick.RemoveListener(TryDeleteAnimate);
    }

    // Update is called once per frame
    void Update()
    {
        if (Animate == null)
        {
            setOff();
        }
    }

   private  void RegisterEvent()
    {
        duration.onEndEdit.AddListener(EndEditDuration);
        delay.onEndEdit.AddListener(EndEditDelayValue);

        ApplyDutationToAll.onClick.AddListener(AppleDurationToAll);
        ApplyDelayToAll.onClick.AddListener(AppleDelayToAll);

        ChangeAnimate.onClick.AddListener(ChangeAnimateForCurrent);
        DeleteAnimate.onClick.AddListener(TryDeleteAnimate);
    }

    

    private void TryDeleteAnimate()
    {
        VisionAnimationSystem.DeleteAnimate(Animate);
        setOff();
    }

    private void ChangeAnimateForCurrent()
    {
        EditorPanel<AnimateEnumPanel>.instance.ModifyNewAnimate( Animate);
       
       
    }

    private void AppleDelayToAll()
    {
        float delay = ReadDelayValue();

        // The delay is parsed once, before the loop, so every AnimateInfo gets the same value,
        // including the fallback 0 when the text is not a number.
        VisionAnimationSystem.EnumAllAnimateInfo(delegate (AnimateInfo info) {
           info.animate.Delay =  delay;
        });
       
       


    }

    private void AppleDurationToAll()
    {
        float duration = ReadDurationValue();

        VisionAnimationSystem.EnumAllAnimateInfo(delegate (AnimateInfo info)
        {
            info.animate.Duration = duration;
        });
      
       
    }

    private float ReadDurationValue()
    {
        // When parsing fails, an error is logged and a fallback of 1 is returned. The field text
        // is left unchanged.
        if(float.TryParse(duration.text,out float d))
        {
            return d;
        }
        Debug.LogError("无法转换输入的字符为浮点数据，返回默认间隔 1 s");
        return 1;

    }

    private float ReadDelayValue()
    {

        if (float.TryParse(delay.text, out float d))
        {
            return d;
        }
        Debug.LogError("无法转换输入的字符为浮点数据，返回默认延迟 0 s");
        return 0;


    }

    private void EndEditDelayValue(string arg0)
    {
        float de = 0;
        // float.TryParse sets de to 0 when it fails, so a non-numeric entry resets the field to 0
        // and stores a delay of 0. This handler dereferences Animate, so it relies on a stored
        // animation.
        if (!float.TryParse(delay.text, out de))
        {
            delay.text = 0.ToString();
        }
        Animate.animate.Delay = de;
    }

    private void EndEditDuration(string arg0)
    {
        float de = 1;
        // TryParse replaces the initial 1 with 0 when it fails, so a non-numeric entry writes 0 to
        // both the field text and Duration.
        if (!float.TryParse(duration.text, out de))
        {
            duration.text = 0.ToString();
        }
        Animate.animate.Duration = de;
    }

    internal static void SetOn(AnimateInfo animate, RectTransform hei)
    {
       single?.setOn(animate, hei);
    }

    internal void setOn(AnimateInfo animate, RectTransform hei)
    {
        var rect = transform as RectTransform;
        // The panel goes 122 units below the row given by hei. If its world y then falls under
        // 140, it goes 122 units above the row instead. Example: a row at anchored y -300 is tried
        // at -422 first, then at -178.
        rect.anchoredPosition = new Vector2(0, hei.anchoredPosition.y-122);
        if(  this.transform.position.y < 140)
        {
            rect.anchoredPosition = new Vector2(0, hei.anchoredPosition.y + 122);
        }
        this.Animate = animate;
        DrawProperties();
        this.gameObject.SetActive(true);
    }

    private void DrawProperties()
    {
        // The "F" format writes fixed-point text with the culture's default number of decimals, so
        // 1.5 usually shows as "1.50".
        duration.text = Animate.animate.Duration.ToString("F");
        delay.text = Animate.animate.Delay.ToString("F");
    }

    internal static void SetOff()
    {
        single?.setOff();
    }

    public void setOff()
    {
        this.Animate = null;
        this.gameObject.SetActive(false);
    }
}
