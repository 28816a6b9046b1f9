/*
 * Clickable UGUI element with three visual states. Hover enter and exit from the UserHoveredObject
 * base, plus Enable and DisalbeEnable, all funnel into OnStateChanged. That method derives the
 * state from interactable and MouseOn. OnButtonStateChange then cross-fades this object's Graphic
 * and each attached UIButtonColorItem to the colour for that state. Clicks raise OnClick only
 * while the button is interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic), typeof(SpecialCursorForUIControls))]
public class UIButton : UserHoveredObject, IPointerClickHandler
{
    private Graphic _graphic;

    /// <summary>
    /// Looks up the Graphic lazily; if the object has none, it adds an Image and caches whichever
    /// it gets.
    /// </summary>
    Graphic m_Graphic
    {
        get
        {
            if (!_graphic)
            {
                _graphic = GetComponent<Graphic>() ;
            }

            if (!_graphic)
            {
                _graphic = gameObject.AddComponent<Image>();
            }

            return _graphic;
        }
    }

    /// <summary>
    /// These initialisers replace the struct constructor's normal and hover colours: normal becomes
    /// white and hover becomes the lighter blue.
    /// </summary>
    [SerializeField]
    CrossFadeColorProperties m_AnimateProperties = new CrossFadeColorProperties(0.15f)
    {
        HoverColor = new Color(0.376f, 0.572f, 0.906f),
        NormalColor = Color.white,
        DisableColor = new Color(0.5f, 0.5f, 0.5f, 0.5f)
    };

    [SerializeField]
    private UIButtonColorItem[] ColorItems;

    /// <summary>
    /// Editor Reset callback: gives the object an Image when the component is added or reset
    /// without a Graphic.
    /// </summary>
    private void Reset()
    {
        if (!GetComponent<Graphic>())
        {
            gameObject.AddComponent<Image>();
        }
    }

    public UnityEvent OnClick = new UnityEvent();
    [SerializeField]
    bool m_interactable=true;
    [SerializeField]
    UIButtonState m_State = UIButtonState.Normal;
    /// <summary>
    /// Read-only view of the current state; only OnStateChanged changes it.
    /// </summary>
    public UIButtonState State => m_State; 
    public bool interactable => m_interactable; 

    void Awake()
    {
        base.Start();//用于初始化mouseOn状态与UGUI事件绑定
        if (m_Graphic)
        {
            // The base colour is set to white because the cross-fade tints the renderer colour,
            // which multiplies with this one; white lets the state colour show unaltered.
            m_Graphic.color = Color.white;
        }
        OnMouseEnter.AddListener(MouseEnterItem);
        OnMouseExit.AddListener(MouseExitItem);
        // Applies the serialized m_State as it stands; the state is recomputed from hover and
        // interactable only later, in OnEnable.
        OnButtonStateChange();
    }

    private void OnEnable()
    {
        OnStateChanged();
    }

    private void MouseExitItem()
    {
        OnStateChanged();
    }

    private void MouseEnterItem()
    {
        OnStateChanged();
    }

    /// <summary>
    /// 激活按钮的交互
    /// </summary>
    public void Enable()
    {
        this.m_interactable=true;
        OnStateChanged();
    }

    /// <summary>
    /// 锁住按钮
    /// </summary>
    public void DisalbeEnable()
    {
        this.m_interactable = false;
        OnStateChanged();
    }


    private void OnStateChanged()
    {
        if (!interactable)
        {
            m_State = UIButtonState.Disabled;
        }
        else
        {
            // MouseOn comes from the base class, so with the pointer over an interactable button
            // the state becomes Hovered.
            m_State = MouseOn ? UIButtonState.Hovered : UIButtonState.Normal;
        }

        OnButtonStateChange();
    }




    /// <summary>
    /// 突变如何
    /// </summary>
    private void OnButtonStateChange()
    {
        // White is the fallback when State matches none of the three cases.
        Color _color = Color.white;
        switch (State)
        {
            case UIButtonState.Normal:
                _color = m_AnimateProperties.NormalColor;
                break;
            case UIButtonState.Hovered:
                _color = m_AnimateProperties.HoverColor;
                break;
            case UIButtonState.Disabled:
                _color = m_AnimateProperties.DisableColor;
                break;
        }
        m_Graphic?.CrossFadeColor(_color, m_AnimateProperties.FadeDuration, m_AnimateProperties.FadeIgnoreTimeScale, m_AnimateProperties.FadeUseAlpha);

        // Each colour item receives the same state, and picks and fades its own colours.
        if (ColorItems != null)
            for (int i = 0; i < ColorItems.Length; i++)
            {
                ColorItems[i].SetState(this.State);
            }
    } 

    public void OnPointerClick(PointerEventData eventData)
    {
        // A disabled button swallows clicks, so OnClick listeners never run while it is locked.
        if (interactable)
        {
            OnClick?.Invoke();
        }
    }

    /// <summary>
    /// Colours and fade settings for one element. It is serializable so it can be edited per button
    /// or colour item in the Inspector.
    /// </summary>
    [System.Serializable]
    public struct CrossFadeColorProperties
    {
        public Color NormalColor;
        public Color HoverColor;
        public Color DisableColor;
        [Range(0, 10)]
        public float FadeDuration;
        public bool FadeIgnoreTimeScale;
        public bool FadeUseAlpha;

        /// <summary>
        /// Fades ignore time scale, so they still run while the game is paused. They include alpha,
        /// which the half-transparent DisableColor needs in order to show.
        /// </summary>
        public CrossFadeColorProperties(float _fadeDuration = 0.15f)
        {
            HoverColor = new Color(0.204f, 0.496f, 1f);
            NormalColor = new Color(0.376f, 0.572f, 0.906f);
            DisableColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            this.FadeDuration = _fadeDuration;
            this.FadeIgnoreTimeScale = true;
            this.FadeUseAlpha = true;
        }
    }
}
