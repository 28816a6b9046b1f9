/*
 * Animation section of the properties panel for one AnimateController. SetOn binds the controller
 * and fills a dropdown with its clip flags. When the controller is an AnimateControllerAnimator or
 * has no clips, the section is instead covered by a mask and one of two reason graphics. Picking
 * an entry sets that flag as the controller's state, and the create button opens
 * AddAnimationPlayEventWindow for the same controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalraRio;

using com.unity.anim.expose;

public class ObjectPropertiesPanelAnimations : MonoBehaviour
{
    #region instance
    [SerializeField]
    Dropdown defaultAnimations;

    [SerializeField]
    Button createAnimations;

    [SerializeField]
    Graphic mask;

    [SerializeField]
    Graphic reason1;

    [SerializeField]
    Graphic reason2;
    #endregion

    public AnimateController ReferenceComponent { get; private set; }

    void Start()
    {
        createAnimations.onClick.AddListener(ShowAnimationsCreateWindow);
        defaultAnimations.onValueChanged.AddListener(DefaultAnimationChanged);
    }

    void DefaultAnimationChanged(int arg0)
    {
        // The option text is the clip flag, so an entry maps directly to UpdateState.
        string flag = defaultAnimations.options[arg0].text;
        ReferenceComponent.UpdateState(flag);
    }

    void ShowAnimationsCreateWindow()
    {
        AddAnimationPlayEventWindow.SetOn(ReferenceComponent);
    }

    internal void SetOff()
    {
        this.gameObject.SetActive(false);
    }

    internal void SetOn(AnimateController com)
    {
        this.gameObject.SetActive(true);
        this.ReferenceComponent = com;
        UpdatePanel();
    }

    void UpdatePanel()
    {
        if(ReferenceComponent is AnimateControllerAnimator)
        {
            mask.gameObject.SetActive(true);
            reason1.gameObject.SetActive(true);
            reason2.gameObject.SetActive(false);
            return;
        }

        List<AnimateOption> list = new List<AnimateOption>(ReferenceComponent.GetAnimationClips());
        if (list.Count == 0)
        {
            mask.gameObject.SetActive(true);
            reason2.gameObject.SetActive(true);
            reason1.gameObject.SetActive(false);
            return;
        }

        mask.gameObject.SetActive(false);

        List<string> words = new List<string>();
        foreach(AnimateOption opt in list)
        {
            words.Add(opt.flag);
        }

        defaultAnimations.ClearOptions();
        defaultAnimations.AddOptions(words);
        // Only the caption shows the default; the dropdown's selected index is not changed here.
        defaultAnimations.captionText.text = this.ReferenceComponent.GetDefaultAnimationName();

        // With a single clip the create button is disabled.
        createAnimations.interactable = defaultAnimations.options.Count > 1;
    }
}
