/*
 * Sets this panel's height to the vertical span of its active children plus SizeOffset. Update
 * recomputes whenever the panel is marked dirty. With AutoUpdate on, a change in child count marks
 * it dirty, and SetDirty lets other code request a recompute.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AutoSizePanel : MonoBehaviour
{
    bool isDirty;
    RectTransform rect;
    int childCount;

    [SerializeField]
    public int SizeOffset = 0;
    public bool AutoUpdate = true;


    private void Start()
    {
        rect = transform as RectTransform;
        // With AutoUpdate off, the size is computed once here and afterwards only through
        // SetDirty. With it on, the child-count check in Update starts the first pass, because
        // childCount begins at 0 and so differs once children exist.
        if (!AutoUpdate)
        {
            isDirty = true;
        }
    }

    private void Update()
    {
        if (isDirty)
            UpdateSizeInfo();


        if (AutoUpdate)
        {
            if (childCount != transform.childCount)
            {
                SetDirty();
            }
        }
    }

    public void SetDirty()
    {
        isDirty = true;
    }

    void UpdateSizeInfo()
    {
        isDirty = false;

        childCount = rect.childCount;

        // Both anchors are set to the same point, so sizeDelta.y below is the panel's whole
        // height.
        rect.anchorMin =
            rect.anchorMax =
            new Vector2(0.5f, 1f);

        float maxY = -65535f;
        float minY = 65535f;

        for (int i = 0; i < childCount; i++)
        {
            var child = rect.GetChild(i);
            if (child == transform)
                continue;
            if (!child.gameObject.activeInHierarchy)
                continue;

            var cR = child as RectTransform;
            var rectSize = cR.rect.size;

            // Each child spans from its world y minus half its rect height to its world y plus
            // half its rect height.
            var y = cR.position.y;
            var maxy = y + rectSize.y / 2f;
            var miny = y - rectSize.y / 2f;

            if (maxY < maxy)
            {
                maxY = maxy;
            }
            if (minY > miny)
            {
                minY = miny;
            }
        }

        // With no active children maxY stays below minY, so the height is 0, then clamped to 5; an
        // offset of 10 gives 15.
        var v12 = maxY < minY ? 0f : Mathf.Abs(maxY - minY);
        v12 = Mathf.Clamp(v12, 5, 65535);
        v12 += SizeOffset;
        var s = rect.sizeDelta;
        s.y = v12;
        rect.sizeDelta = s;
    }
}
