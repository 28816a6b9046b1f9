/*
 * Mirrors a UserButton's visual state onto a set of ButtonColor items, polling every frame for
 * changes in the button state or its interactability and passing the matching ButtonStates to each
 * item.
 */
using CalraRio.Unity.UI;
using UnityEngine;

[RequireComponent(typeof(UserButton))]
public class UserButtonStyle : MonoBehaviour
{
    [SerializeField]
    UserButton _btn;
    bool interact;
    [SerializeField]
    ButtonStates btnStates;
    [SerializeField]
    ButtonColor[] ColorItems;
    private void Start()
    {
        AppleNewButtonState(_btn.interactable
            ? ButtonStates.Normal : ButtonStates.Disabled);
    }

    private void Update()
    {
        // Both checks can fire in the same frame; the interactability change runs second, so its
        // Normal or Disabled state is the one left applied.
        if (_btn.buttonState != btnStates)
        {
            btnStates = _btn.buttonState;
            AppleNewButtonState(btnStates);
        }

        if (_btn.interactable && !interact)
        {
            interact = true;
            OnInteractChange();
        }
        else
        if (!_btn.interactable && interact)
        {
            interact = false;
            OnInteractChange();
        }
    }

    void AppleNewButtonState(ButtonStates state)
    {
        if (ColorItems != null)
            for (int i = 0; i < ColorItems.Length; i++)
            {
                ColorItems[i]?.Handler(state);
            }
    }

    void OnInteractChange()
    {
        AppleNewButtonState(interact
            ? ButtonStates.Normal: ButtonStates.Disabled);
    }
}
