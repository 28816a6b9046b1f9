/*
 * Finds which MonoVisionCanvasItem objects lie under the mouse by casting through one
 * GraphicRaycaster. Update casts every frame while the static Work flag or forceCast is set. The
 * static ManualDetetive and ManualRaycast force a cast on demand through the single instance set
 * in Awake. A per-frame flag, cleared in LateUpdate, makes repeated calls within one frame reuse
 * the first result. Results go to the shared static RaycastResult list and to the CastedItems
 * array.
 */
using CalraRio.Unity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vision.Module;

public class Vision2DEditorRaycaster : MonoBehaviour
{
    static Vision2DEditorRaycaster single;

    /// <summary>
    /// When true, Update casts every frame even if Work is false.
    /// </summary>
    public bool forceCast = true;
    [SerializeField] MonoVisionItem[] m_CastedItems;
    /// <summary>
    /// Null when no instance has awoken; entries can be null where a hit has no
    /// MonoVisionCanvasItem on itself or a parent.
    /// </summary>
    public static MonoVisionItem[] CastedItems
    {
        get { return single?.m_CastedItems; }
    }
    public static MonoVisionItem CastedItem
    {
        get
        {
            if (CastedItems != null&&CastedItems.Length!=0)
            {
                return CastedItems[0];
            }
            return null;
        }
    }

    [SerializeField] GraphicRaycaster rayCaster;

    PointerEventData PointerEventData;

    EventSystem eventSystem { get { return EventSystem.current; } }

    void Awake()
    {
        single = this;
    }

    void Start()
    {
        PointerEventData = new PointerEventData(eventSystem);
        RaycastResult = new List<RaycastResult>();
    }

    void Update()
    {
        if (!Work && !forceCast)
        {
            return;
        }

        WorkOnce();
    }

    bool raycastWorked = false;
    private void LateUpdate()
    {
        raycastWorked = false;
    }

    void WorkOnce()
    {
        // Only the first call in a frame casts; later calls until LateUpdate reuse RaycastResult.
        if (raycastWorked)
        {
            return;
        }

        raycastWorked = true;
        PointerEventData.position = Input.mousePosition;
        RaycastResult.Clear();
        rayCaster.Raycast(PointerEventData, RaycastResult); //存储检测到的Ugui射线信息到RaycastResult 中 
        // Items are built before the sort, so CastedItems follows the raycaster's order while
        // RaycastResult ends up sorted nearest first.
        UpdateCasterItems();
        RaycastResult.Sort(Sort_RaycastResult.Instance);
    }

    void UpdateCasterItems()
    {
        // One slot per hit, so the array length always equals the hit count.
        m_CastedItems = new MonoVisionItem[RaycastResult.Count];
        for (int i = 0; i < m_CastedItems.Length; i++)
        {
            m_CastedItems[i] = GetMVCI(RaycastResult[i]);
        }
    }

    MonoVisionItem GetMVCI(RaycastResult raycastResult)
    {
        var go = raycastResult.gameObject;
        // Checks the hit object first, then its parents.
        var mvci = go?.GetComponent<MonoVisionCanvasItem>();
        if (!mvci)
        {
            mvci = go?.GetComponentInParent<MonoVisionCanvasItem>();
        }
        return mvci;
    }


    /// <summary>
    /// Same lookup as GetMVCI, but returns the found object's name, or null if none is found.
    /// </summary>
    string GetMonoDisplayName(GameObject go)
    {
        var mvci = go.GetComponent<MonoVisionCanvasItem>();
        if (!mvci)
        {
            mvci = go.GetComponentInParent<MonoVisionCanvasItem>();
        }
        return mvci?.name;
    }

    public static bool Work = false;

    public static List<RaycastResult> RaycastResult;

    private class Sort_RaycastResult : IComparer<RaycastResult>
    {
        static Sort_RaycastResult _instance;

        /// <summary>
        /// Ascending distance, so the nearest hit comes first.
        /// </summary>
        public int Compare(RaycastResult x, RaycastResult y)
        {
            return x.distance.CompareTo(y.distance);
        }

        public static Sort_RaycastResult Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Sort_RaycastResult();
                }

                return _instance;
            }
        }
    }
    /// <summary>
    /// Collects the distinct MonoVisionItem components hit, looking on each hit object and then on
    /// its direct parent only, in first-hit order.
    /// </summary>
    public static List<MonoVisionItem> ManualDetetive()
    {
        single.WorkOnce();
        var list = new List<MonoVisionItem>();
        foreach (var item in RaycastResult)
        {
            var mono = item.gameObject.GetComponent<MonoVisionItem>();
            if (!mono)
            {
                mono = item.gameObject.transform.parent.GetComponent<MonoVisionItem>();
            }
            if (mono && !list.Contains(mono))
            {
                list.Add(mono);
            }
        }
        return list;
    }
    public static List<RaycastResult> ManualRaycast()
    {
        single.WorkOnce();
        // Returns the shared list itself, which the next cast clears and refills.
        return RaycastResult;
    }
}
