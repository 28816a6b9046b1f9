/*
 * Declares the undo/redo history. Begin/End pairs capture a transform, its parent and sibling
 * index, or a reflected property, before and after a change. BeginRecord/EndRecord merge several
 * records into one step. Created and deleted objects are recorded so that undo and redo can hide
 * or restore them.
 */
using System.Reflection;
using UnityEngine;

namespace CalraRio.Unity
{
    /// <summary>
    /// 编辑历史：把变换、属性值、创建与删除记录成可撤销/重做的步骤。
    /// BeginRecord/EndRecord 之间的记录合为一步；在其外的单条记录自成一步。
    /// </summary>
    public interface ITimeLineSystem
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        /// <summary>
        /// 最近一步可撤销的编辑（没有时为 null）：与保存时的一步比较，得知保存后是否又有编辑
        /// </summary>
        object LastStep { get; }
        void Undo();
        void Redo();

        void BeginRecord();
        void EndRecord();

        void BeginRecordTransform(Transform transform);
        void EndRecordTransform(Transform transform);
        /// <summary>
        /// 连同父对象与同级顺序一起记录（用于移动到别的父对象之下）
        /// </summary>
        void BeginRecordTransform(Transform transform, Transform parent, int siblingIndex);
        void EndRecordTransform(Transform transform, Transform parent, int siblingIndex);

        void BeginRecordValue(object target, PropertyInfo property);
        void EndRecordValue(object target, PropertyInfo property);

        /// <summary>
        /// 记录新建的对象：撤销时隐藏，重做时恢复
        /// </summary>
        void RegisterCreatedObjects(params TimeLineObject[] objects);
        /// <summary>
        /// 删除对象（隐藏并标记），可撤销
        /// </summary>
        void Destroys(params TimeLineObject[] objects);
    }
}
