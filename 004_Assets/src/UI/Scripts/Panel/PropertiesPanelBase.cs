/*
 * Base for property panels that fade in and out through their CanvasGroup. SetOn and SetOff only
 * flip State; each Update moves alpha 35% of the way toward 1 or 0, snaps it near either end, and
 * enables interaction only above 0.75.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
[RequireComponent(typeof(CanvasGroup))]
public class PropertiesPanelBase : UIBehaviour
{
    /// <summary>
    /// 状态
    /// </summary>
    private CanvasGroup alphaGroup;
    public CanvasGroup Group {
        get
        {
            if(!alphaGroup)
            {
                alphaGroup = GetComponent<CanvasGroup>();
            }
            return alphaGroup;
        }
    }

    public bool State { get; protected set; }

    public virtual void SetOn()
    {
        State = true;
    }

    public virtual void SetOff()
    {
        State = false;
    }

    protected virtual void Update()
    {
        // Example from 0: 0.35, 0.578, 0.725, 0.822, so input is enabled on the fourth frame.
        Group.alpha = Mathf.Lerp(Group.alpha, State ? 1 : 0, 0.35f);
        if (Group.alpha < 1f / 255)
        {
            Group.alpha = 0;
        }
        if (Group.alpha > 244f / 255)
        {
            Group.alpha = 1;
        }

        Group.ignoreParentGroups = false;
        Group.interactable = Group.blocksRaycasts = Group.alpha > 0.75f;
    }
}
