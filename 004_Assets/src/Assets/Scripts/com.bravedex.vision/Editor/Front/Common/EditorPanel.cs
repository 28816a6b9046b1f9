/*
 * Base for UI panels shown and hidden through a CanvasGroup: SetOn and SetOff flip the visible
 * flag, and FixedUpdate fades alpha toward 1 or 0 and deactivates the GameObject once a hidden
 * panel's alpha drops below 0.05. SetOn can store a fallback panel and hide it, and SetOff with
 * fall true reopens that fallback and forgets it. A change to the serialized flag made elsewhere,
 * such as in the inspector, is caught in FixedUpdate by comparing it with lastFrameState and
 * routed through SetOn or SetOff so listeners are told.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(CanvasGroup))]
public class EditorPanel : MonoBehaviour
{
    [SerializeField] bool m_isOn;//本面板当前是否显示
    bool lastFrameState;//上一帧的显示状态
    CanvasGroup group;
    public bool isOn
    {
        get { return m_isOn; }
        private set
        {
            // Keeping lastFrameState in step here stops CheckPanelState from treating changes made
            // in code as outside ones.
            lastFrameState = value;
            group.interactable = group.blocksRaycasts = this.m_isOn = value;
        }
    }
    public UnityBoolEvent OnVisibleChanged = new UnityBoolEvent();

    protected CanvasGroup AlphaGroup { get { return group; } }

    protected virtual void Awake()
    {
        group = GetComponent<CanvasGroup>();
    }
    protected virtual void FixedUpdate()
    {
        CheckPanelState();
        // Covers 52.5% of the remaining distance each fixed step: from 0, alpha goes 0.525, 0.774,
        // 0.893; from 1 it falls below 0.05 on the fifth step.
        group.alpha = Mathf.Lerp(group.alpha, isOn ? 1 : 0, 0.5f + 0.025f);
        group.interactable = isOn;
        group.blocksRaycasts = isOn;
        if (!isOn && group.alpha < 0.05f)
        {
            group.alpha = 0;
            // Once inactive, FixedUpdate stops running until SetOn reactivates the object.
            gameObject.SetActive(false);
        }
    }
    void CheckPanelState()
    {
        if (lastFrameState != m_isOn)
        {
            if (m_isOn)
            {
                SetOn();
            }
            else
            {
                SetOff(true);
            }
        }
    }

    public void SetOn(EditorPanel fall, bool Override = true)
    {
        gameObject.SetActive(true);
        // With Override false the stored fallback is kept and the given panel is ignored.
        if (Override)
        {
            fallBack = fall;
            if (fall)
            {
                // Passes false so hiding the fallback does not reopen that panel's own fallback.
                fall.SetOff(false);
            }
        }
        isOn = true;
        group.interactable = isOn;
        group.blocksRaycasts = isOn;

        OnVisibleChanged?.Invoke(true);
    }
    public void SetOn()
    {
        SetOn(null, false);
    }
    public bool GetPanelState()
    {
        return isOn;
    }



    EditorPanel fallBack;
    public virtual void SetOff(bool fall = true)
    {
        isOn = false;
        group.interactable = isOn;
        group.blocksRaycasts = isOn;
        if (fall && fallBack != null)
        {
            // Reopened without Override so its own stored fallback stays in place.
            fallBack.SetOn(null, false);
            fallBack = null;
        }

        OnVisibleChanged?.Invoke(false);
    }
    /// <summary>
    /// 接受为切换
    /// </summary>
    public void AcceptToggle(bool accept)
    {
        if (accept)
        {
            SetOn();
        }
        else
        {
            SetOff();
        }

    }












}
