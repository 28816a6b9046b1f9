/*
 * Keeps undo and redo stacks of steps, and each step is a list of records that revert or repeat
 * one change. Callers bracket a change: BeginRecordTransform or BeginRecordValue captures the
 * before state for a target, and the matching End call captures the after state and adds a record
 * only if something differs. BeginRecord and EndRecord can be nested, and everything added between
 * the outermost pair becomes one step; outside a bracket each record is its own step. Destroys
 * hides the objects at once, while RegisterCreatedObjects only records objects that are already
 * shown.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CalraRio.Unity
{
    /// <summary>
    /// 撤销/重做的编辑历史。每一步是一组记录；撤销按相反顺序还原，重做按原顺序再做一遍。
    /// 没有改变任何东西的记录不进入历史；新的一步会清空可重做的步骤。
    /// </summary>
    public class UndoSystem : ITimeLineSystem
    {
        /// <summary>
        /// Undo restores the state from before the change and Redo re-applies the state after it;
        /// the whole step is called, never a single record.
        /// </summary>
        interface IRecord
        {
            void Undo();
            void Redo();
        }

        /// <summary>
        /// Stacks whose last element is the top. A step moves between them as a whole, so undoing
        /// and then redoing replays the same record objects.
        /// </summary>
        readonly List<List<IRecord>> undos = new List<List<IRecord>>();
        readonly List<List<IRecord>> redos = new List<List<IRecord>>();
        /// <summary>
        /// Before-states waiting for their End call, one per Transform; a second Begin for the same
        /// Transform overwrites the earlier capture.
        /// </summary>
        readonly Dictionary<Transform, TransformState> transforms = new Dictionary<Transform, TransformState>();
        /// <summary>
        /// Before-values keyed by the target and property together, so the same property on two
        /// objects is tracked separately.
        /// </summary>
        readonly Dictionary<(object, PropertyInfo), object> values = new Dictionary<(object, PropertyInfo), object>();
        /// <summary>
        /// The step being gathered; it is non-null only while depth is above zero.
        /// </summary>
        List<IRecord> recording;
        int depth;

        public bool CanUndo => undos.Count > 0;
        public bool CanRedo => redos.Count > 0;
        /// <summary>
        /// Outside a recording this returns the top undo list itself, so two reads stay
        /// reference-equal until a step is undone, redone or committed; it is null when the history
        /// is empty.
        /// </summary>
        public object LastStep => depth > 0 ? new object() : CanUndo ? undos[undos.Count - 1] : null; // 记录未结束时：与任何一步都不同

        public void Undo()
        {
            if (!CanUndo)
                return;
            var step = undos[undos.Count - 1];
            undos.RemoveAt(undos.Count - 1);
            // Records are undone last-first. For example, a move followed by a reparent in one
            // step is undone by reverting the reparent first and then the move.
            for (int i = step.Count - 1; i >= 0; i--)
                step[i].Undo();
            redos.Add(step);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            var step = redos[redos.Count - 1];
            redos.RemoveAt(redos.Count - 1);
            foreach (var record in step)
                record.Redo();
            // Redo pushes back onto undos without clearing redos, so the rest of the redo stack
            // stays available.
            undos.Add(step);
        }

        public void BeginRecord()
        {
            // Only the outermost Begin opens a list; Begin, Begin, End, End gives depth 1, 2, 1, 0
            // and produces one step.
            if (depth++ == 0)
                recording = new List<IRecord>();
        }

        public void EndRecord()
        {
            // An End with no open Begin is ignored, and an inner End only decrements the depth.
            if (depth == 0 || --depth > 0)
                return;
            // Commit drops an empty recording, so a bracket that changed nothing leaves the redo
            // stack intact.
            Commit(recording);
            recording = null;
        }

        public void BeginRecordTransform(Transform transform)
        {
            // Captures local values only; hierarchy is false, so Apply will not reparent the
            // Transform.
            transforms[transform] = TransformState.Capture(transform, false, null, 0);
        }

        public void EndRecordTransform(Transform transform)
        {
            EndTransform(transform, TransformState.Capture(transform, false, null, 0));
        }

        /// <summary>
        /// Variant for moves that change the parent. The caller supplies the parent and sibling
        /// index to store, and Apply restores them.
        /// </summary>
        public void BeginRecordTransform(Transform transform, Transform parent, int siblingIndex)
        {
            transforms[transform] = TransformState.Capture(transform, true, parent, siblingIndex);
        }

        public void EndRecordTransform(Transform transform, Transform parent, int siblingIndex)
        {
            EndTransform(transform, TransformState.Capture(transform, true, parent, siblingIndex));
        }

        void EndTransform(Transform transform, TransformState after)
        {
            // Without a matching Begin there is nothing to compare against, so the call does
            // nothing.
            if (!transforms.TryGetValue(transform, out var before))
                return;
            transforms.Remove(transform);
            // Only a state that changed becomes a record, so a drag that ends where it started
            // leaves the history untouched.
            if (!before.SameAs(after))
                Add(new TransformRecord { target = transform, before = before, after = after });
        }

        public void BeginRecordValue(object target, PropertyInfo property)
        {
            // End compares this value with the later one using object.Equals, so boxed value types
            // and strings compare by content.
            values[(target, property)] = property.GetValue(target);
        }

        public void EndRecordValue(object target, PropertyInfo property)
        {
            if (!values.TryGetValue((target, property), out var before))
                return;
            values.Remove((target, property));
            var after = property.GetValue(target);
            if (!Equals(before, after))
                Add(new ValueRecord { target = target, property = property, before = before, after = after });
        }

        public void RegisterCreatedObjects(params TimeLineObject[] objects)
        {
            // The array is cloned, so later edits to the caller's array do not reach the record.
            // Nothing is hidden now: undoing this record hides the objects and redoing shows them
            // again.
            Add(new LifeRecord { objects = (TimeLineObject[])objects.Clone(), created = true });
        }

        public void Destroys(params TimeLineObject[] objects)
        {
            var record = new LifeRecord { objects = (TimeLineObject[])objects.Clone(), created = false };
            // Redo of a deletion record hides the objects immediately, so the deletion and its
            // history entry happen together.
            record.Redo();
            Add(record);
        }

        void Add(IRecord record)
        {
            // Inside a BeginRecord bracket the record joins the current step; otherwise it is
            // committed as a step by itself.
            if (recording != null)
                recording.Add(record);
            else
                Commit(new List<IRecord> { record });
        }

        void Commit(List<IRecord> step)
        {
            if (step.Count == 0)
                return;
            undos.Add(step);
            // Any new step discards the redo stack, because those steps were based on a state that
            // no longer exists.
            redos.Clear();
        }

        /// <summary>
        /// 变换的本地状态（RectTransform 另含锚点、轴心与尺寸；需要时含父对象与同级顺序）
        /// </summary>
        struct TransformState
        {
            /// <summary>
            /// When this is false, parent and siblingIndex keep the captured null and 0, and Apply
            /// skips reparenting.
            /// </summary>
            bool hierarchy;
            Transform parent;
            int siblingIndex;
            Vector3 localPosition;
            Quaternion localRotation;
            Vector3 localScale;
            /// <summary>
            /// These are filled only for a RectTransform; plain Transforms keep zero values, which
            /// compare equal in SameAs.
            /// </summary>
            Vector2 anchorMin, anchorMax, pivot, sizeDelta;

            public static TransformState Capture(Transform t, bool hierarchy, Transform parent, int siblingIndex)
            {
                var s = new TransformState
                {
                    hierarchy = hierarchy,
                    parent = parent,
                    siblingIndex = siblingIndex,
                    localPosition = t.localPosition,
                    localRotation = t.localRotation,
                    localScale = t.localScale,
                };
                if (t is RectTransform rt)
                {
                    s.anchorMin = rt.anchorMin;
                    s.anchorMax = rt.anchorMax;
                    s.pivot = rt.pivot;
                    s.sizeDelta = rt.sizeDelta;
                }
                return s;
            }

            public void Apply(Transform t)
            {
                if (hierarchy)
                {
                    t.SetParent(parent, false);
                    // The sibling index is set after the parent because it counts among the new
                    // parent's children.
                    t.SetSiblingIndex(siblingIndex);
                }
                // Anchors, pivot and size are set before localPosition, so the position written
                // last is the one that holds.
                if (t is RectTransform rt)
                {
                    rt.anchorMin = anchorMin;
                    rt.anchorMax = anchorMax;
                    rt.pivot = pivot;
                    rt.sizeDelta = sizeDelta;
                }
                t.localPosition = localPosition;
                t.localRotation = localRotation;
                t.localScale = localScale;
            }

            public bool SameAs(TransformState o)
            {
                // The hierarchy flag itself is not compared. Unity's == on Vector3 and Quaternion
                // allows a tiny tolerance, so very small changes count as no change.
                return parent == o.parent && siblingIndex == o.siblingIndex && localPosition == o.localPosition
                    && localRotation == o.localRotation && localScale == o.localScale && anchorMin == o.anchorMin
                    && anchorMax == o.anchorMax && pivot == o.pivot && sizeDelta == o.sizeDelta;
            }
        }

        class TransformRecord : IRecord
        {
            public Transform target;
            public TransformState before, after;
            /// <summary>
            /// Unity's null check skips targets destroyed since the record was made.
            /// </summary>
            public void Undo() { if (target) before.Apply(target); }
            public void Redo() { if (target) after.Apply(target); }
        }

        class ValueRecord : IRecord
        {
            public object target;
            public PropertyInfo property;
            public object before, after;
            public void Undo() => property.SetValue(target, before);
            public void Redo() => property.SetValue(target, after);
        }

        /// <summary>
        /// 新建（撤销时隐藏）或删除（撤销时恢复）的对象
        /// </summary>
        class LifeRecord : IRecord
        {
            public TimeLineObject[] objects;
            public bool created;
            /// <summary>
            /// For a creation record, undo hides the objects and redo shows them; for a deletion
            /// record it is the reverse.
            /// </summary>
            public void Undo() => Set(created);
            public void Redo() => Set(!created);
            void Set(bool destroyed)
            {
                foreach (var o in objects)
                    if (o)
                        o.SetDestroyed(destroyed);
            }
        }
    }
}
