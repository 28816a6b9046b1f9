/*
 * Edits a group's background fill through a colour picker, an alpha number box in percent and a
 * fill toggle. A user edit to colour or alpha switches the toggle on and raises OnUpdateValue.
 * SetValues loads stored values with LockEventTrigger set, so loading does not raise the event.
 * The getters hand the colour back with its alpha forced to 1, and return the transparency
 * separately as a 0–1 fraction.
 */
#region namespace VisionCanvas
using System;
using UnityEngine.Events;
using UnityEngine.UI;
#endregion

#region namespace UnityEngine
namespace UnityEngine
{
    public class GroupBackgroundProperties : MonoBehaviour
    {
        #region Properties 背景画布属性
        [SerializeField] UINumberBoxF m_Alpha;
        [SerializeField] Color color;
        public ColorItem ColorField;
        public Toggle toggle;
        
        #endregion

        #region Events 事件
        [NonSerialized]
        internal UnityEvent OnUpdateValue = new UnityEvent();

        /// <summary>
        /// this event 's listener should be call when it was settings by user.
        /// whilt need call LockEventTrigger-method-when-setvalue.
        /// </summary>
        private bool LockEventTrigger;
        #endregion


        #region 其它方法
        /// <summary>
        /// Must run before use. The toggle is set off and then AlphaChanged runs once, which sets
        /// the toggle back on and invokes OnUpdateValue because no lock is held.
        /// </summary>
        internal void Init()
        {
            toggle.isOn = false;
            ColorField.OnValueChanged.AddListener(ColorFieldColorChange);
            m_Alpha.OnValueChanged.AddListener(AlphaChanged);
            AlphaChanged(m_Alpha.Value);
        }

        private void AlphaChanged(float arg0)
        {
            if (!toggle.isOn) toggle.isOn = true;
            if (!LockEventTrigger) OnUpdateValue.Invoke();
        }

        private void ColorFieldColorChange(Color arg0)
        {
            color = arg0;
            if (!toggle.isOn) toggle.isOn = true;
            if (!LockEventTrigger) OnUpdateValue.Invoke();
        }

        public Color GetColor()
        {
            // This also overwrites the stored field's alpha. Transparency is carried only by
            // GetAlpha.
            color.a = 1f;
            return color;
        }

        public float GetAlpha()
        {
            // The number box holds a percentage. For example, 40 becomes 0.4.
            return m_Alpha.Value / 100f;
        }

        public bool GetBool()
        {
            return toggle.isOn;
        }

        internal void SetValues(bool fillBackGround, Color backgroundColor, float backgroundAlpha)
        {
            // The lock keeps AlphaChanged and ColorFieldColorChange from invoking OnUpdateValue if
            // the assignments below fire their listeners.
            LockEventTrigger = true;
            color = backgroundColor;
            // This converts the fraction back to a percentage, so 0.4 is stored as 40.
            m_Alpha.SetValue(backgroundAlpha * 100f);
            ColorField.Color = color;
            // The toggle is assigned last, so fillBackGround wins even if a listener above
            // switched the toggle on.
            toggle.isOn = fillBackGround;
            LockEventTrigger = false;
        }

        #endregion
    }
}
#endregion
