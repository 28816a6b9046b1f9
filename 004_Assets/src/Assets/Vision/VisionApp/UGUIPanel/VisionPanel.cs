/*
 * Base for UI panels that fade in and out through a CanvasGroup and expose the most recently
 * awakened instance of each subclass as singleton. SetOn and SetOff set IsOn and start a 0.25 s
 * linear fade, while Update also eases alpha toward the IsOn target every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Vision 应用中通用的ui, 里面集成了基础功能, 如设置透明度
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public abstract class VisionPanel<T> : UIBehaviour where T : VisionPanel<T>
{
    /* Singleton */

    public static T singleton;

    /* CanvasGroup */
    CanvasGroup _alphag;

    public CanvasGroup AlphaGroup
    {
        get {
            if (!_alphag)
            {
                _alphag = GetComponent<CanvasGroup>();
            }
            if (!_alphag)
            {
                _alphag = this.gameObject.AddComponent<CanvasGroup>();
            }

            return _alphag;
        }
    }



    protected override void Awake()
    {
        singleton = this as T;
    }

    public bool IsOn { get; private set; }

    protected virtual void Update()
    {
        // Alpha closes 12.5% of the remaining gap each frame and snaps near 0 and 1; raycasts
        // block only above 0.35, so a fading panel stops catching clicks early.
        AlphaGroup.alpha = Mathf.Lerp(AlphaGroup.alpha, IsOn ? 1 : 0, 0.125f);

        if (AlphaGroup.alpha < 0.001)
        {
            AlphaGroup.alpha = 0;
        }
        else if (AlphaGroup.alpha > 0.999)
        {
            AlphaGroup.alpha = 1;
        }

        AlphaGroup.blocksRaycasts = AlphaGroup.alpha > 0.35f;
    }

    public virtual void SetOn()
    {
        IsOn = true;
        VisionHelper.CrossFadeAlpha(AlphaGroup, 1, 0.25f, EasingModel.linner);
    }

    public virtual void SetOff()
    {
        IsOn = false;
        VisionHelper.CrossFadeAlpha(AlphaGroup, 0, 0.25f, EasingModel.linner);
    }
}
