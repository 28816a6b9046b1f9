/*
 * Builds a property panel at runtime by asking a provider for its properties. For each property it
 * instantiates, as a child, the first prefab drawer whose type string matches. All drawers are
 * destroyed whenever another provider is shown. When neither the given provider nor
 * DefaultPropertiesProvider yields a property, a tips object is shown instead, and Update can keep
 * polling the default provider while it is visible. The last shown provider lives in one static
 * field shared by all instances, so it is told it was deactivated even when another panel shows
 * something else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DynamicPropertiesDrawer : MonoBehaviour
{
    [Serializable]
    public class Pair
    {
        /// <summary>
        /// Compared with string.Equals (ordinal) against IProperty.PropertyType; the first pair
        /// with an equal string wins.
        /// </summary>
        public string Type;
        public CalraRio.PropertyDrawer Drawer;

        public override string ToString()
        {
            return Type;
        }
    }

    /// <summary>
    /// Static and false by default; Update's fallback polling runs only when this and the
    /// per-instance flag are both true.
    /// </summary>
    public static bool AutoCheckFallBackPropertiesProvider;

    /// <summary>
    /// 最后
    /// </summary>
    static IPropertiesProvider lastActive;

    [Obsolete("Never use it as single instance", true)]
    public static DynamicPropertiesDrawer Instance => null;

    /// <summary>
    /// Returns the identity of the last shown provider, or an empty string when there is none or
    /// reading PannelIdentity throws.
    /// </summary>
    public static string LastActiveIdentity
    {
        get
        {
            try
            {
                if (lastActive != null)
                    return lastActive.PannelIdentity;
                else
                    return String.Empty;
            }

            catch
            {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// props类型,预制体
    /// </summary>
    [SerializeField] Pair[] PropertyInsence;
    /// <summary>
    /// Drawers created by the latest SetOn call; ClearAlreadyDisplay destroys them and empties the
    /// list.
    /// </summary>
    List<CalraRio.PropertyDrawer> PanelFields = new List<CalraRio.PropertyDrawer>();
    public bool m_AutoCheckFallBackPropertiesProvider = true;
    /// <summary>
    /// Set by fresh(); Update clears it before calling Refresh, so one refresh runs per set.
    /// </summary>
    bool m_isPanelDirty;

    protected void Start()
    {
        // Hides the template drawers so only instantiated copies appear in the panel.
        for (int i = 0; i < PropertyInsence.Length; i++)
        {
            PropertyInsence[i].Drawer.gameObject.SetActive(false);
        }

        // Shows whatever the default provider returns, or the tips object when that yields
        // nothing.
        SetOn();
        OnStartInit();
    }

    private void Update()
    {
        if (m_isPanelDirty)
        {
            m_isPanelDirty = false;
            Refresh();
        }

        //下面的代码用于在在属性面板打开状态下，删除了唯一的场景物体，去检测fallback provider.
        //场景面板应该成为属性面板的fall back style。 
        if (AutoCheckFallBackPropertiesProvider && m_AutoCheckFallBackPropertiesProvider)
        {
            // Polls the default provider each frame while the tips are visible; a non-null result
            // calls SetOn, which hides the tips, though they come back if that provider still
            // yields no properties.
            if (nonObjectTips.activeInHierarchy)
            {
                var provider = DefaultPropertiesProvider?.Invoke();
                if (provider != null)
                {
                    SetOn(provider);
                }
            }
        }
    }

    public void AddPropertiesPrefab(params Pair[] pairs)
    {
        // A pair whose Type repeats an existing one is never picked, since DrawProperty takes the
        // first match.
        var lst = new List<Pair>(PropertyInsence);
        lst.AddRange(pairs);
        PropertyInsence = lst.ToArray();
    }

    void OnStartInit()
    {
        // Image is added before Mask so the mask has a graphic on this object to clip the child
        // drawers with.
        if (!gameObject.GetComponent<Image>())
        {
            gameObject.AddComponent<Image>();
        }

        if (!gameObject.GetComponent<Mask>())
        {
            gameObject.AddComponent<Mask>();
        }
    }

    [Obsolete("Never use it as single instance", true)]
    public static void Draw()
    {
        Instance.SetOn();
    }

    [Obsolete("Never use it as single instance", true)]
    public static void Draw(IPropertiesProvider provider)
    {
        Instance.SetOn(provider);
    }


    /// <summary>
    /// Returns null by default, so until it is replaced the fallback path finds nothing and the
    /// tips object is shown.
    /// </summary>
    public Func<IPropertiesProvider> DefaultPropertiesProvider = () => null;

    [SerializeField] GameObject nonObjectTips;


    [HideInInspector]
    public UnityEvent onResetProperties = new UnityEvent();

    public void SetOn()
    {
        SetOn(DefaultPropertiesProvider());
    }

    public void SetOn(IPropertiesProvider provider)
    {
        // Old drawers are destroyed and the tips hidden before the previous provider is told it is
        // deactivated.
        ClearAlreadyDisplay();
        lastActive?.OnPropertiesPanelDeactive();
        // Stores the requested provider even when it is null or when the fallback's properties are
        // the ones drawn, so OnPropertiesPanelActive and isLastActiveEquals refer to it, not to
        // the fallback.
        lastActive = provider;
        if (GetAviliableProperties(provider, out var properties))
        {
            foreach (var prop in properties)
            {
                DrawProperty(prop);
            }
        }
        else
        {
            nonObjectTips.SetActive(true);
        }

        // Listeners run after the new drawers exist but before the new provider is told it is
        // active.
        onResetProperties?.Invoke();
        lastActive?.OnPropertiesPanelActive();
    }

    private bool GetAviliableProperties(IPropertiesProvider provider, out IProperty[] properties)
    {
        properties = null;
        // First choice is the caller's provider; an empty array counts the same as null.
        properties = provider != null ? provider.GetProperties() : null;
        if (properties != null && properties.Length > 0)
        {
            return true;
        }

        try
        {
            // Fallback to the default provider; an exception from it or its GetProperties is
            // logged as a warning and treated as no properties.
            var fallbackProvider = DefaultPropertiesProvider?.Invoke();
            properties = fallbackProvider != null ? fallbackProvider.GetProperties() : null;
            if (properties != null && properties.Length > 0)
            {
                return true;
            }
        }
        catch
        {
            Debug.LogWarning("Display Default Properties failure");
        }

        return false;
    }

    private void fresh()
    {
        m_isPanelDirty = true;
    }

    public void Refresh()
    {
        foreach (var item in PanelFields)
        {
            // Null entries are skipped.
            item?.Refresh();
        }
    }

    void ClearAlreadyDisplay()
    {
        foreach (var item in PanelFields)
        {
            Destroy(item.gameObject);
        }

        PanelFields.Clear();
        nonObjectTips.SetActive(false);
    }

    /// <summary>
    ///  对于复杂的结构化数据提供的why方式实现。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="property"></param>
    void DrawProperty<T>(T property)
        where T : IProperty
    {
        // A null property throws out of SetOn, ending its drawing loop and skipping
        // onResetProperties and OnPropertiesPanelActive.
        if (property == null)
            throw new Exception("Property Cannot be null");
        foreach (var pair in PropertyInsence)
        {
            if (string.Equals(property.PropertyType, pair.Type))
            {
                var obj = Instantiate(pair.Drawer, transform);
                PanelFields.Add(obj);
                obj.SetProperty(property);
                // Activated explicitly because the templates were deactivated in Start and the
                // copy inherits that state.
                obj.gameObject.SetActive(true);
                var ppt = property as Property;
                // Example: type "range" with FieldName "Alpha" gives "_range_Alpha"; a property
                // that is not a Property leaves the last part empty.
                obj.name = "_" + property.PropertyType + "_" + ppt?.FieldName;
                return;
            }
        }

        // No matching pair: nothing is drawn for this property and drawing continues with the
        // next.
        Debug.LogError("Unable draw property " + property.PropertyType);
    }


    public void OnKeywordRev(string keyword)
    {
        foreach (var panel in PanelFields)
        {
            // Exact, case-sensitive match against the drawer's property keywords; drawers with no
            // property or no keywords are ignored.
            var kwrds = panel.Property?.interestkeywords;
            if (kwrds != null && kwrds.Length > 0)
            {
                var lst = new List<string>(kwrds);
                if (lst.Contains(keyword))
                {
                    panel.MarkAsDirty();
                }
            }
        }
    }

    public static bool isLastActiveEquals(IPropertiesProvider provider)
    {
        // Reference comparison with the static last provider; null equals null when nothing was
        // shown.
        return lastActive == provider;
    }
}
