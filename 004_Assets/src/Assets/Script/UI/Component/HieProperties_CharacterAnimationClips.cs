/*
 * List entry for one animation clip, shown and hidden through Prepare and Recycle; a click sends
 * the clip's raw name to the controller set by SetCtrl.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HieProperties_CharacterAnimationClips : MonoBehaviour, IRecyclable, IPointerClickHandler
{
    [SerializeField] Text NameField;
    CharacterBehaviour Ctrl;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Ctrl)
        {
            Ctrl.DoString(name);
        }
        else
        {
            Debug.Log("Missing controller");
        }
    }

    public void Prepare()
    {
        gameObject.SetActive(true);

    }


    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    public void SetAnimate(string animateClipName)
    {
        // The GameObject name keeps the untranslated clip name that OnPointerClick sends, while
        // the label shows the translation.
        name =
         NameField.text = animateClipName;
        NameField.text = Global.GetAnimateNameTranslate(name);

    }

    internal void SetCtrl(CharacterBehaviour ctrl)
    {
        Ctrl = ctrl;
    }
}
