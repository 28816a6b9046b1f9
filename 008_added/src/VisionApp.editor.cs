// VisionApp 中 2D 编辑器一组的成员：编辑区的鼠标与输入状态、运行时编辑模式、具名参数（曲线、缩略图）。
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class VisionApp
{
    /// <summary>
    /// 运行时编辑器（三维场景编辑）打开时，2D 编辑器、镜头与光标让出控制
    /// </summary>
    public static bool isRuntimeEditor;

    #region 编辑区
    /// <summary>
    /// 鼠标在编辑区（场景视图）内：在窗口内，且不在 2D 编辑器（画布与其中的对象、操作手柄）以外的界面之上
    /// </summary>
    public static bool MouseInEditorArea
    {
        get
        {
            // A pointer outside the window is never in the editor area.
            var mouse = Input.mousePosition;
            if (mouse.x < 0 || mouse.y < 0 || mouse.x > Screen.width || mouse.y > Screen.height)
                return false;
            // With no EventSystem, or no UI under the pointer, only the scene view is under it.
            if (!(EventSystem.current && EventSystem.current.IsPointerOverGameObject()))
                return true;
            var hits = new List<RaycastResult>();
            // Only the topmost hit matters: the pointer still counts as in the area when that hit
            // has a MonoVisionItem in its parents or carries VisionOperateTagreporter, so any
            // other UI blocks it.
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = mouse }, hits);
            return hits.Count == 0 || hits[0].gameObject.GetComponentInParent<Vision.Module.MonoVisionItem>() || hits[0].gameObject.GetComponent<VisionOperateTagreporter>();
        }
    }

    /// <summary>
    /// 点击空白处可取消选择：2D 编辑区没有被弹出的面板锁定
    /// </summary>
    public static bool Cancelable => !Block2DEditor;

    /// <summary>
    /// 滚轮可缩放视图：2D 编辑区没有被锁定，也没有正在输入的文字框
    /// </summary>
    public static bool CanScrollView()
    {
        // A focused text field claims the wheel, so zoom is refused even when no locker is active.
        return !Block2DEditor && !GetIfAnyUnityInputFieldFocused();
    }

    /// <summary>
    /// 当前选中的界面对象是否是正在输入的文字框（InputField 或 TMP_InputField）
    /// </summary>
    public static bool GetIfAnyUnityInputFieldFocused()
    {
        var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        if (!selected)
            return false;
        var input = selected.GetComponent<InputField>();
        if (input && input.isFocused)
            return true;
        var tmpInput = selected.GetComponent<TMP_InputField>();
        return tmpInput && tmpInput.isFocused;
    }
    #endregion

    #region 具名参数
    /// <summary>
    /// 程序用到的具名参数（曲线、动画缩略图等）：启动时登记的对象，曲线另从 Curves（Managed/AnimateData）中取
    /// </summary>
    public static ParaTable Para { get; } = new ParaTable();

    public class ParaTable
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        /// <summary>
        /// 取参数，不存在时抛出 KeyNotFoundException
        /// </summary>
        public ParaValue this[string key]
        {
            get
            {
                // A registered value hides a curve with the same key; the lookup throws only when
                // neither source has the key.
                if (items.TryGetValue(key, out var value))
                    return new ParaValue(value);
                if (Curves.TryGetValue(key, out var curve))
                    return new ParaValue(curve);
                throw new KeyNotFoundException("No parameter named " + key);
            }
        }

        public void Set(string key, object value)
        {
            items[key] = value;
        }

        public bool HasCurve(string key)
        {
            // A key registered with a non-curve value reports false even if Curves holds a curve
            // under that key, which matches the indexer's precedence.
            return items.TryGetValue(key, out var value) ? value is AnimationCurve : Curves.ContainsKey(key);
        }
    }

    public struct ParaValue
    {
        readonly object value;

        public ParaValue(object value)
        {
            this.value = value;
        }

        public T To<T>()
        {
            // This is a plain cast: a wrong T throws InvalidCastException, and a null value cast
            // to a value type throws NullReferenceException.
            return (T)value;
        }
    }
    #endregion
}
