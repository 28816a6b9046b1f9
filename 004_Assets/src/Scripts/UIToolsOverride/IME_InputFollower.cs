using System;
using System.Reflection;
using Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace UIModules.UITools
{
    [RequireComponent(typeof(InputField))]
    public class IME_InputFollower : BaseInput
    {
        // Cache the IME_InputFollower whose inputfield is focused
        private static IME_InputFollower _activeFollower;
        private static IME_InputFollower activeFollower
        {
            get
            {
                return _activeFollower;
            }
            set
            {
                if (_activeFollower != value)
                {
                    _activeFollower = value;
                    SetCurrentInputFollower(value);
                }
            }
        }

        /// <summary>
        /// The offset that used to adjust IME candidate window's position.
        /// </summary>
        public Vector2 imeOffset = new Vector2(-20, -20);

        public InputField inputField;


        public override Vector2 compositionCursorPos
        {
            get
            {
                return base.compositionCursorPos;
            }

            set
            {
                // convert screen point to GUI point.
                var guiPoint = new Vector2(Screen.width, Screen.height);
                // Only for overlayed canvases. Convert corner of inputfield's world space into screen space and use that as the canidate pos.
                var corners = new Vector3[4];

                (inputField.transform as RectTransform).GetWorldCorners(corners);
                var pos = (Vector2)corners[0] + imeOffset;
                var fixPos = new Vector2(pos.x, guiPoint.y - pos.y);
                base.compositionCursorPos = fixPos;
            }
        }
        Determinator m_determin = new Determinator(Determinator.Logic.All, false);
        protected override void Awake()
        {
            base.Awake();
            if (!inputField)
            {
                inputField = GetComponent<InputField>();
            }
            m_determin.AddDetermine("Selected", () => { return inputField && inputField.isFocused; });
            m_determin.changed += (_from, _to) => { if (_to) { activeFollower = this; } else { CancelSelection(); } };
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CancelSelection();
        }

        void Update()
        {
            m_determin.Tick();
        }
        private void CancelSelection()
        {
            if (this == activeFollower)
            {
                activeFollower = null;
            }
        }

        // HACK: Use reflection to set composition\CursorPos in UnityEditor and mono IME is incorrect in Unity.
        // It expected IME_InputFollower is http://answers.unity3d.com/questions/1072211/
        static void SetCurrentInputFollower(IME_InputFollower target)
        {
            var module = EventSystem.current.currentInputModule;
            if (module)
            {
                var field = module.GetType().GetField(
                    "m_InputOverride",
                      BindingFlags.NonPublic
                    | BindingFlags.Instance);

                if (field != null)
                {
                    field.SetValue(module, target);

                    if (target)
                    {
                        // Cancel Drag
                        // http://answers.unity3d.com/questions/700366/
                        target.inputField.OnPointerDown(new PointerEventData(EventSystem.current));

                        //https://forum.unity.com/threads/mobile-input-field-does-not-automaticaly-open-keyboard.505289/#post-3291269
                        var length = !string.IsNullOrEmpty(target.inputField.text) ? target.inputField.text.Length : 0;
                        target.inputField.caretPosition = length;

#if UNITY_WEBGL
                        target.inputField.Select();
#endif
                    }
                }
            }
        }
    }
}
