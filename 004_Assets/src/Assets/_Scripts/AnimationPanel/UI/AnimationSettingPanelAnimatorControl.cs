/*
 * Forwards a float to the Animator parameter named x.
 */
using UnityEngine;

public class AnimationSettingPanelAnimatorControl : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    public void SetFloat(float value)
    {
        anim.SetFloat("x", value);
    }
}
