// Stand-in for Battlehub.RTCommon's editor interface (IRTE), its selection (IRuntimeSelection, RuntimeSelection)
// and its tools (RuntimeTools, RuntimeTool) from the Battlehub runtime editor.
using System.Linq;
using UnityEngine;

namespace Battlehub.RTCommon
{
    /// <summary>
    /// The library's IRTE also exposes undo, input and more, while this stub declares only these
    /// two.
    /// </summary>
    public interface IRTE
    {
        IRuntimeSelection Selection { get; }
        RuntimeTools Tools { get; }
    }

    public delegate void RuntimeSelectionChanged(Object[] unselectedObjects);

    public interface IRuntimeSelection
    {
        event RuntimeSelectionChanged SelectionChanged;
        bool Enabled { get; set; }
        Object activeObject { get; }
        GameObject activeGameObject { get; }
        Object[] objects { get; set; }
    }

    /// <summary>
    /// 选中的对象; 第一个为活动对象. 关闭 (Enabled = false) 时选择不变.
    /// </summary>
    public class RuntimeSelection : IRuntimeSelection
    {
        public event RuntimeSelectionChanged SelectionChanged;
        Object[] m_Objects;
        Object m_ActiveObject;

        public bool Enabled { get; set; } = true;
        public Object activeObject => m_ActiveObject;
        public GameObject activeGameObject => m_ActiveObject as GameObject;

        public Object[] objects
        {
            get => m_Objects;
            set
            {
                if (!Enabled) return;
                Object[] selection = value == null ? null : value.Where(o => o != null).Distinct().ToArray();
                Object[] old = m_Objects;
                bool same = (old == null || old.Length == 0) ? (selection == null || selection.Length == 0)
                    : selection != null && selection.Length == old.Length && !selection.Except(old).Any();
                m_Objects = selection;
                if (selection == null || selection.Length == 0) m_ActiveObject = null;
                else if (m_ActiveObject == null || !selection.Contains(m_ActiveObject)) m_ActiveObject = selection[0];
                if (!same) SelectionChanged?.Invoke(old);
            }
        }
    }

    public enum RuntimeTool { None, Move, Rotate, Scale, View, Rect, Custom }

    /// <summary>
    /// 当前工具 (移动/旋转/缩放...) 与正在操作的手柄.
    /// </summary>
    public class RuntimeTools
    {
        /// <summary>
        /// The library's RuntimeTools raises ToolChanged when the tool changes, while this stub
        /// raises nothing.
        /// </summary>
        public RuntimeTool Current { get; set; } = RuntimeTool.Move;
        public Object ActiveTool { get; set; }
    }
}
