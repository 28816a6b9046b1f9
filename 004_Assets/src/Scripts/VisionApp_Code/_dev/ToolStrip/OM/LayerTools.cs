/*
 * Four buttons move the selected non-canvas items among their siblings: to the top, up one, down
 * one or to the bottom. GetSelectedMvis takes the editor's selected items, removes canvases and
 * sorts what is left by sibling index before each move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;

/// <summary>
/// 调整上层下层
/// </summary>
public class LayerTools : MonoBehaviour
{
    [SerializeField]
    private Button TopMost;
    [SerializeField]
    private Button Top;
    [SerializeField]
    private Button Bottom;
    [SerializeField]
    private Button BottomMost;

    private void Start()
    {
        TopMost.onClick.AddListener(TopMostSelection);
        Top.onClick.AddListener(TopSelection);
        Bottom.onClick.AddListener(BottomSelection);
        BottomMost.onClick.AddListener(BottomMostSelection);


    }



    private void BottomMostSelection()
    {
        MonoVisionItem[] mvis = GetSelectedMvis();
        // Walks from the last sorted item to the first, setting each to index 0. Items at 2 and 5
        // end up at 0 and 1 with their relative order kept.
        for (int i = mvis.Length; i > 0; i--)
        {
            mvis[i - 1].transform.SetSiblingIndex(0);
            Debug.Log("最底层");
        }
    }

    private void BottomSelection()
    {
        Debug.Log("下一层");
        MonoVisionItem[] mvis = GetSelectedMvis();
        for (int i = 0; i < mvis.Length; i++)
        {
            Transform transform = mvis[i].transform;
            // Walks forward and skips items whose index is at most i, so items already packed at
            // the bottom, for example at 0 and 1, stay where they are.
            if (transform.GetSiblingIndex() > i)
            {
                transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
            }

        }
    }

    private void TopSelection()
    {
        MonoVisionItem[] mvis = GetSelectedMvis();
        // Walks from the last sorted item down, so higher items move up before lower ones.
        for (int i = mvis.Length; i > 0; i--)
        {
            try
            {
                Transform transform = mvis[i - 1].transform;
                if (transform.GetSiblingIndex() < (transform.parent).childCount)
                {
                    Debug.Log("上一层");
                    transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
                }
            }
            catch (Exception ex)
            {
                // Logs the loop position and the count, then rethrows.
                Debug.Log($"{i},INO,{mvis.Length}");
                throw ex;
            }

        }
    }

    private void TopMostSelection()
    {
        Debug.Log("最顶层");
        // Each item moves to the end in sorted order, so the selection ends up topmost with its
        // relative order kept.
        foreach (MonoVisionItem m in GetSelectedMvis())
        {
            m.transform.SetAsLastSibling();
        }

    }

    MonoVisionItem[] GetSelectedMvis()
    {
        List<MonoVisionItem> mvis = VisionApp.Editor.Data.SelectedItems;
        // Canvases are removed so that only items inside a canvas are reordered.
        mvis.RemoveAll((mvi) => mvi is MonoVisionCanvas);
        mvis.Sort(new SortGameobjectBySlibingIndex());
        return mvis.ToArray();
    }


}
