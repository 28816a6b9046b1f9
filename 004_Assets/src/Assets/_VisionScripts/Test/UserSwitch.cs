/*
 * Renders an on/off switch whose dot slides between x = -9 and x = 9 and whose hover image fades
 * in and out with the pointer. Clicks and the IsOn setter both store the state, start a slide
 * animation and notify OnValueChanged. A version counter lets only the newest animation keep
 * moving the dot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalraRio.Unity;
[RequireComponent(typeof(Graphic))]
public class UserSwitch : UIBehaviour, IPointerClickHandler, IPointerEnterHandler,IPointerExitHandler
{
    [SerializeField]
    UnityEngine.UI.Image DotImage;
    [SerializeField]
    bool isOn;
    float speed = 0.1f;
    [SerializeField]
    Image hoverdImage;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            // Listeners get the new value before isOn changes, and AnimateStatus calls them again
            // afterwards.
            OnValueChanged?.Invoke(value);
            isOn = value;
            AnimateStatus();
        }
    }

    Vector2 DotAnchorPosition
    {
        get
        {
            return DotImage.rectTransform.anchoredPosition;
        }
        set
        {
            DotImage.rectTransform.anchoredPosition = value;
        }
    }
    public UnityBoolEvent OnValueChanged = new UnityBoolEvent();
    protected override void Start()
    {
        AnimateState(IsOn);
    }
    protected override void OnEnable()
    {
        hoverdImage?.CrossFadeAlpha(0, 0.125f, true);
    }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Writes the field directly, so listeners are notified once, from AnimateStatus.
        isOn = !isOn;
        AnimateStatus();
    }
    void AnimateStatus()
    {
        AnimateState(IsOn);
        OnValueChanged?.Invoke(IsOn);
    }
    void AnimateState(bool isOn)
    {
        CoroutineHelper.Run(AnimateStateAnimation(isOn));
    }
    bool isAnimate;
    int animateVersion;
    IEnumerator AnimateStateAnimation(bool value)
    {
        // Each call takes a new version; any older loop sees the mismatch and stops, so the last
        // requested state wins.
        int version = ++animateVersion;
        yield return null;
        if (isAnimate)
        {
            yield return new WaitForEndOfFrame();
        }
        isAnimate = true;
        float destinate = value ? 9 : -9;
        // Sign of the target divided by speed, times 9: with speed 0.1 that is ±90 units per
        // second, so crossing the 18-unit track takes 0.2 s.
        float step = destinate / Mathf.Abs(destinate) / speed * 9;
        if (DotImage)
        {
            while (version == animateVersion && !AlmostEqual(DotAnchorPosition.x, destinate))
            {
                Vector2 cur = DotAnchorPosition;
                cur.x += step * Time.deltaTime;
                // Overshooting past ±9 snaps the dot to the target, which lets AlmostEqual end the
                // loop.
                if (Mathf.Abs(cur.x) > 9)
                {
                    cur.x = destinate;
                }
                DotAnchorPosition = cur;
                yield return new WaitForEndOfFrame();
            }
        }
        isAnimate = false;
    }
    bool AlmostEqual(float a, float b)
    {
        return Mathf.Abs(a - b) < 0.0001f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hoverdImage?.CrossFadeAlpha(0, 0.125f, true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hoverdImage?.CrossFadeAlpha(1, 0.125f, true);
    }
}
