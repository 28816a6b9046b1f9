using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the most recently used colors as a row of pooled ColorBlockItem buttons and records new
/// colors through a ColorCollection, which loads the saved history when created and writes it back
/// when this component is destroyed. Redisplay recycles the items on screen, then takes up to 26
/// colors from newest to oldest and places each as the last sibling, so the newest comes first.
/// </summary>
public class ColorBlockHistory : MonoBehaviour
{
    public IColorCollection ColorCollection;
    [SerializeField] DS ds;

    void Start()
    {
        ColorCollection = new ColorCollection();
        ds.prefab.gameObject.SetActive(false);
        ds.freeToUse = new Stack<ColorBlockItem>();
        Redisplay();
    }

    private void Redisplay()
    {
        ds.ClearAlreadyDisplay();
        // 26 matches the number of colors ColorCollection.Dispose saves and the sibling limit in
        // EchoCheckMethod; with 30 colors, indexes 29 down to 4 are shown.
        for (int i = 0; i < 26; i++)
        {
            var index = ColorCollection.Count - 1 - i;
            if (index >= 0)
            {
                var color = ColorCollection.GetColor(index);
                var item = ds.GetT();
                item.Prepare();
                item.SetColor(color);
                item.transform.SetAsLastSibling();
                ds.alreadyDisplay.Add(item);
            }
        }
    }

    public void UseColor(Color color)
    {
        ColorCollection.AddColor(color);
        Redisplay();
    }

    private void OnDestroy()
    {
        ColorCollection.Dispose();
    }

    [System.Serializable]
    class DS : UIPanelDataStruct<ColorBlockItem>
    {
        protected override Func<ColorBlockItem, bool> checkInVisibleMethod
        {
            get
            {
                return new Func<ColorBlockItem, bool>(EchoCheckMethod);
            }
        }

        /// <summary>
        /// Returns true for items whose sibling index is below 26; the base class receives this
        /// check through checkInVisibleMethod.
        /// </summary>
        private bool EchoCheckMethod(ColorBlockItem arg)
        {
            return arg.transform.GetSiblingIndex() < 26;
        }

        /// <summary>
        /// New items are cloned from the hidden prefab under the prefab's own parent.
        /// </summary>
        protected override ColorBlockItem instantiate()
        {
            return UnityEngine.Object.Instantiate(prefab, prefab.transform.parent);
        }
    }
}
