using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hover-aware item that shows an optional child graphic while the pointer is over it and raises
/// OnClick when the left mouse button goes down during hover. Reset picks the first MaskableGraphic
/// found on a child object as that hover display.
/// </summary>
public class ClickableItem : UserHoveredObject
{
    [SerializeField]
    GameObject OnHoverDisplay;
    public UnityEngine.Events.UnityEvent OnClick = new UnityEngine.Events.UnityEvent();

    void Reset()
    {
        foreach (var v in GetComponentsInChildren<MaskableGraphic>())
        {
            // Skips a graphic on this object itself, so only a child becomes the hover display.
            if (v.gameObject != gameObject)
            {
                OnHoverDisplay = v.gameObject;
                OnHoverDisplay.gameObject.SetActive(false);
                break;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        if (OnHoverDisplay != null)
        {
            OnHoverDisplay.SetActive(false);
        }
        this.OnStatesChanged.AddListener(OnHoverStateChange);
    }

    protected virtual void OnDestroy()
    {
        this.OnStatesChanged.RemoveListener(OnHoverStateChange);
    }

    /// <summary>
    /// Checked every frame, so a press of button 0 while MouseOn is true fires OnClick without
    /// waiting for the release.
    /// </summary>
    protected virtual void Update()
    {
        if (workable())
        {
            Invoke();
        }
    }

    private void Invoke()
    {
        OnClick?.Invoke();
    }
    private bool workable()
    {
        return MouseOn && UserInputUtility.GetDown(0);
    }

    /// <summary>
    /// arg0 is the new hover state, and the display is shown or hidden to match it.
    /// </summary>
    private void OnHoverStateChange(bool arg0)
    {
        if (OnHoverDisplay)
        {
            OnHoverDisplay.SetActive(arg0);
        }
    }
}
