/*
 * Base for timeline objects that sit on a RectTransform. Subclasses supply flushing, cloning, ids,
 * graphics and an observation point. This class caches the rect, holds the clip passed to Prepare,
 * and resizes from handle drags. The first ForceSizeScale call snapshots size and position, and
 * each later call sizes against that snapshot, so every call must pass the total drag offset.
 */
using CalraRio.Unity;
using CalraRio.Unity.Common;
using UnityEngine;
using Vision.Editor;

namespace Vision.Module
{
    public abstract class MonoVisionItem : TimeLineObject
    {
        RectTransform _rect;
        public RectTransform Rect {
            get {
                // Unity's bool test on _rect is false for a destroyed component as well as null,
                // so the rect is looked up again in either case.
                if (!_rect) {
                    _rect = MonoHelper.GetRect(transform);
                }
                return _rect;
            }
        }

        /// <summary>
        /// Falls back to zero when no rect could be found.
        /// </summary>
        public Vector2 RectSize {
            get {
                if (Rect)
                    return Rect.sizeDelta;
                else
                    return Vector2.zero;
            }
        }

        public abstract void Flush ();
        public abstract VirtualTransform GetObservationPoint ();
        public abstract MonoVisionItem Clone ();
        public abstract string GetUid ();
        public abstract UnityEngine.UI.MaskableGraphic GetGraphic ();
        internal bool isAnimating { get; set; }
        /// <summary>
        /// Becomes true once Prepare has been called with a non-null clip.
        /// </summary>
        public bool isAnimatePrepared {
            get {
                return currentManaged != null;
            }
        }
        public IYieldableAnimateClip currentManaged { get; private set; }
        /// <summary>
        /// Subclasses change the result by overriding getSpecialAnimations. The base returns null,
        /// not an empty array.
        /// </summary>
        public virtual string[] GetSpecialAnimations ()
        {
            return getSpecialAnimations();
        }

        protected virtual string[] getSpecialAnimations ()
        {
            return null;
        }

        internal void Prepare (IYieldableAnimateClip clip)
        {
            currentManaged = clip;
        }

        protected bool lockSize;
        Vector2 lockedSize;
        Vector2 lockedAnchorPosition;
        Vector3 lockedPosition;

        /// <summary>
        /// Half the world offset moves the item, and the full offset in the item's right/up frame
        /// changes its size. With a right handle and a translated offset of 0.2, the width grows by
        /// 0.2 and the item shifts 0.1 to the right.
        /// </summary>
        internal virtual Vector2 ForceSizeScale (Vector3 ori, Vector3 after, OperateAxis operateAxis)
        {
            if (!lockSize)
            {
                LockSize();
            }
            Vector3 d = (after - ori) / 2;
            Vector3 xi = transform.right;
            Vector3 yi = transform.up;
            var oriv2 = MonoHelper.CoordinateTranslate (ori, xi, yi);
            var afterv2 = MonoHelper.CoordinateTranslate (after, xi, yi);
            Vector2 div2 = afterv2 - oriv2;
            Vector3 xv = Vector3.Dot(d, xi) * xi;
            Vector3 yv = Vector3.Dot(d, yi) * yi;
            Vector3 dtrans = d;
            // Edge handles limit both size and movement to one axis. Down and left flip the sign
            // because dragging them outward runs against the up or right vector. Corners and
            // Center keep the full half-offset d.
            switch (operateAxis)
            {
                case OperateAxis.top:
                    dtrans = yv;
                    div2.x = 0; break;
                case OperateAxis.down:
                    dtrans = yv;
                    div2.x = 0;
                    div2.y = -div2.y; break;
                case OperateAxis.left:
                    dtrans = xv; div2.y = 0; div2.x = -div2.x; break;
                case OperateAxis.right: dtrans = xv; div2.y = 0; break;
                case OperateAxis.topLeft: div2.x = -div2.x; break;
                case OperateAxis.downLeft: div2.x = -div2.x; div2.y = -div2.y; break;
                case OperateAxis.downRight:  div2.y = -div2.y; break;
                case OperateAxis.Center: break;
            }

            Rect.sizeDelta = lockedSize + div2;
            transform.position = lockedPosition + dtrans;

            // Shift on an image snaps to GetOriginScaleSize and then scales the move by the ratio
            // of the actual size change to the requested one. A zero request leaves the move
            // unscaled.
            if (this is MonoVisionImage && UserInputUtility.Shift) {
                Rect.sizeDelta = GetOriginScaleSize();
                var d2 = Rect.sizeDelta - lockedSize;
                var m = div2.magnitude > 0f ? d2.magnitude / div2.magnitude * dtrans : dtrans;
                transform.position = lockedPosition + m;
            }
            // Returns the raw world offset, not the size change.
            return after - ori;
        }

        /// <summary>
        /// Sets lockSize so later drag calls reuse this snapshot.
        /// </summary>
        protected virtual void LockSize ()
        {
            lockSize = true;
            lockedSize = RectSize;
            lockedAnchorPosition = Rect.anchoredPosition;
            lockedPosition = transform.position;
        }

        protected virtual Vector2 GetOriginScaleSize ()
        {
            return Rect.sizeDelta;
        }

        /// <summary>
        /// Empty override, so the base class OnDestroy is not run.
        /// </summary>
        protected override void OnDestroy ()
        {
        }
        internal virtual void BeginRecord() { }
        internal virtual void EndRecord() { }
    }
}
