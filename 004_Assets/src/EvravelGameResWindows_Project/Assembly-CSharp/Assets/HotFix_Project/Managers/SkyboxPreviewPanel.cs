/*
 * Skybox browser panel. A filter component builds catalogue request addresses from two templates;
 * each address it emits is downloaded as JSON, parsed into a response, and shown as one item per
 * data entry. Items are pooled in two stacks: RedrawItems first hides every shown item and moves
 * it to the free stack, then reuses free items before instantiating new copies of the template.
 * ClearSkybox forwards to the editor's ClearSkybox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vision.Assets;
using CalraRio.Win32;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class SkyboxPreviewPanel : EditorPanel<SkyboxPreviewPanel>, ISpecialCmdHandler
{
    [SerializeField]
    SkyboxInfoItem prefab;
    [SerializeField]
    Vision2DGraphicAssetFilter filter;
    Stack<SkyboxInfoItem> InUse;
    Stack<SkyboxInfoItem> FreeUse;

    void Start()
    {
        InUse = new Stack<SkyboxInfoItem>();
        FreeUse = new Stack<SkyboxInfoItem>();
        prefab.gameObject.SetActive(false);
        // The second address is a format string whose three placeholders are filled in by the
        // filter.
        filter.SetCloudUrl("http://www.resource-host.example/client/resource/fsvs-skybox/taxonomy", "http://www.resource-host.example/client/resource/fsvs-skybox?catid={0}&page={1}&pagesize={2}");
        filter.OnDestinateChanged.AddListener(OnURLChanged);
    }

    private void OnURLChanged(string arg0)
    {
        DownloadHelper.DownloadJsonAsync(arg0, (json) => {
            // A null or empty download is logged, and the list is left as it was.
            if (string.IsNullOrEmpty(json))
            {
                Debug.LogError("Error Get Json From :" + arg0);
                return;
            }
            try
            {
                EvravelRespone respone = LitJson.JsonMapper.ToObject<EvravelRespone>(json);
                // A null response leaves the list unchanged. A parse failure shows a top-most
                // message box instead of escaping the callback.
                if (respone != null)
                    RedrawItems(respone.data);
            }
            catch(Exception e)
            {
                MessageBox.ShowTopMost("无法刷新天空盒子列表，" + e);
            }
        });
    }

    private void OnDestroy()
    {
        InUse.Clear();
        FreeUse.Clear();
    }

    public void ClearSkybox()
    {
        VisionApp.Editor.ClearSkybox();
    }

    private void RedrawItems(GraphicAssetsRequest[] data)
    {
        RecycleItems();
        for (int i = 0; i < data.Length; i++)
        {
            SkyboxInfoItem item = GetAvailablePrefab();
            RegisterAlreadyInUse(item);
            item.SetRequest(data[i]);
        }

    }

    private void RegisterAlreadyInUse(SkyboxInfoItem prefab)
    {
        InUse.Push(prefab);
    }

    private SkyboxInfoItem GetAvailablePrefab()
    {
        SkyboxInfoItem result;
        if (FreeUse.Count > 0)
        {
            result = FreeUse.Pop();
        }
        else
        {
            // New copies share the template's parent, so they land in the same layout container.
            result = UnityEngine.Object.Instantiate(prefab, prefab.transform.parent);
        }
        result.gameObject.SetActive(true);
        return result;
    }

    private void RecycleItems()
    {
        // Emptying InUse before refilling means items from the previous response never stay
        // visible.
        while (InUse.Count > 0)
        {
            var recycle = InUse.Pop();
            recycle.gameObject.SetActive(false);
            FreeUse.Push(recycle);
        }
    }

    public void HandleStringCmd(string cmd)
    {
    }
}
