/*
 * One pooled row in the animation option list. SetOption binds an AnimateOption and shows its
 * flag, and Start puts the toggle in the parent's ToggleGroup. Switching the toggle on reports the
 * option to AddAnimationPlayEventWindow.NotifySelect.
 */
using UnityEngine;
using CalraRio.Unity;
using com.unity.anim.expose;
using UnityEngine.UI;

public class AnimationPlayOptionItem : MonoBehaviour, IRecyclable
{
    #region unity ins
    public Text txt;
    public Toggle toggle;
    #endregion

    public AnimateOption Option { get; private set; }

    void Start()
    {
        toggle.onValueChanged.AddListener(ToggleValueChanged);
        toggle.group = this.transform.parent.RawComponent<ToggleGroup>();   
    }

    void ToggleValueChanged(bool arg0)
    {
        // Only the on transition is reported; the switch-off the group applies to the previous
        // toggle is ignored.
        if (arg0)
        {
            AddAnimationPlayEventWindow.NotifySelect(Option);
        }
    }

    #region 对象池部分
    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void SetOption(AnimateOption opt)
    {
        Option = opt;
        txt.text = opt.flag;
    }

    #endregion
}
