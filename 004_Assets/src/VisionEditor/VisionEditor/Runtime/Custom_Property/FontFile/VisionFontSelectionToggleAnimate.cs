/*
 * Keeps an Animator's "IsOn" bool equal to a Toggle's value. It sets the bool from the current
 * value in Start and on every enable, and follows each later change through the toggle's event.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisionFontSelectionToggleAnimate : MonoBehaviour
{
    [SerializeField]
    Animator animator;
    [SerializeField]
    Toggle toggle;
    void Start()
    {
        ToggleValueChanged(toggle.isOn);
        toggle.onValueChanged.AddListener(ToggleValueChanged);
    }

    private void OnEnable()
    {
        // Re-applies the value when the object is enabled again, so the animator matches the
        // toggle state.
        ToggleValueChanged(toggle.isOn);
    }
    void ToggleValueChanged(bool arg0)
    {
        animator.SetBool("IsOn",arg0);
    }
}
