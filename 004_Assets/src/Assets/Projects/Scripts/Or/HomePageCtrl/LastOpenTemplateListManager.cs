/*
 * Rebuilds the recently opened list each time the panel is enabled, taking rows from a pooled
 * UIPanelDataStruct and moving the panel's lower edge to fit the rows shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastOpenTemplateListManager : MonoBehaviour
{
    [System.Serializable]
    class LastOpenFileItemDS : UIPanelDataStruct<LastOpenFileItem>
    {
        public LastOpenFileItemDS(LastOpenFileItem @ref) : base(@ref)
        {
        }

        /// <summary>
        /// Always returns false, so no row is ever treated as out of view.
        /// </summary>
        protected override System.Func<LastOpenFileItem, bool> checkInVisibleMethod => (item) => false;

        protected override LastOpenFileItem instantiate()
        {
            return Instantiate(prefab, prefab.transform.parent);
        }
    }

    [SerializeField] private LastOpenFileItemDS ds;

    void Start()
    {
        ds.prefab.gameObject.SetActive(false);
        ds.freeToUse = new Stack<LastOpenFileItem>();
    }

    void OnEnable()
    {
        RefreshList();
    }
    void RefreshList()
    {
        ds.ClearAlreadyDisplay();
        var records = objectDao.Database.GetOpenFiles();
        int count = records.Count;
        // Fits 70-pixel rows below a 250-pixel margin. A 1080-pixel screen gives (1080-250)/70 =
        // 11 rows.
        int maxCount = (Screen.height - 250) / 70;
        if (count > maxCount)
        {
            count = maxCount;
        }

        for (int i = 0; i < count; i++)
        {
            LastOpenFileItem item = ds.GetT();
            // Rows are named by index, which here is their order in the database result.
            item.name = i.ToString();
            item.SetItem(records[i]);
            ds.alreadyDisplay.Add(item);
        }

        // With 11 rows on 1080 pixels, h = 1080-255-770 = 55, which becomes the bottom offset.
        int h = Screen.height - 255 - count * 70;


        RectTransform trans = transform as RectTransform;
        Vector2 pos = trans.offsetMin;
        pos.y = h;
        trans.offsetMin = pos;

    }
}
