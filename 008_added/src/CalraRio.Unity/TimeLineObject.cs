/*
 * Base class for scene content that the undo history can delete. SetDestroyed hides or shows the
 * GameObject and keeps MarkAsDestroyed in step with it, so undo can bring an object back without
 * recreating it. Awake, Start and OnDestroy are empty virtual hooks.
 */
using UnityEngine;

namespace CalraRio.Unity
{
    /// <summary>
    /// 时间线（编辑历史）上的对象：场景内容的基类。
    /// 被编辑历史删除（或撤销其创建）的对象不会真正销毁，只隐藏并标记，以便撤销/重做时恢复。
    /// </summary>
    public abstract class TimeLineObject : MonoBehaviour
    {
        /// <summary>
        /// 已被删除（隐藏着，等待撤销恢复）
        /// </summary>
        public bool MarkAsDestroyed { get; internal set; }

        /// <summary>
        /// 对象的种类
        /// </summary>
        public virtual VisionItemType ItemType => VisionItemType.Unknown;

        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }

        /// <summary>
        /// 删除（隐藏并标记）或恢复
        /// </summary>
        internal void SetDestroyed(bool destroyed)
        {
            // The flag is set before SetActive, so OnDisable and OnEnable handlers in subclasses
            // already see the new value.
            MarkAsDestroyed = destroyed;
            gameObject.SetActive(!destroyed);
        }
    }
}
