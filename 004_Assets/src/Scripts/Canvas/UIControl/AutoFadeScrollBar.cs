/*
 * Hides the scrollbar by setting its CanvasGroup alpha to 0 while the handle size is at least
 * 0.99, meaning the content nearly fits, and shows it otherwise. The check runs on every value
 * change, again after a 0.15 delay through CoroutineHelper.DoInLater, and once at end of frame
 * through a pushed coroutine.
 */
using CalraRio.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar),typeof(CanvasGroup))]
public class AutoFadeScrollBar : MonoBehaviour
{
    CanvasGroup _alpha_data;
    CanvasGroup alpha
    {
        get
        {
            return _alpha_data = _alpha_data ? _alpha_data : GetComponent<CanvasGroup>();
        }
    }

    Scrollbar slider;
    private void Awake()
    {
        slider = GetComponent<Scrollbar>();
        slider.onValueChanged.AddListener((v) =>
        {
            alpha.alpha = slider.size >= 0.99f ? 0 : 1;
        });

        CoroutineHelper.DoInLater(() => {
            alpha.alpha = slider.size >= 0.99 ? 0 : 1;
        }, 0.15f);
        CoroutineHelper.PushCoroutine(CheckScrollBarIsVisible());
    }
    IEnumerator CheckScrollBarIsVisible()
    {
        yield return new WaitForEndOfFrame();
        alpha.alpha = slider.size >= 0.99 ? 0 : 1;
    }
}
