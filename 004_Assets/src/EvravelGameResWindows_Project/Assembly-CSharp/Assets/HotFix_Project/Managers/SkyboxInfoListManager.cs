/*
 * Scrolling list of every skybox in the asset table, built on InfinityScrollDragableListBase and
 * marked obsolete. Awake publishes the list in the static instance and hides the template. GetData
 * copies all skybox table values into a new array. Update redraws on every second frame, and
 * FixedUpdate applies mouse scrolling.
 */
using System;
using System.Collections.Generic;
using Vision.Assets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using CalraRio.Win32;

/// <summary>
/// 天空盒子组件实体
/// </summary>
/// <remarks>
/// 使用切页工具显示天空盒子，取消从FTP加载天空盒子
/// </remarks>
[Obsolete("使用切页工具显示天空盒子，取消从FTP加载天空盒子")]
public class SkyboxInfoListManager : InfinityScrollDragableListBase<SkyboxData>
{

    [SerializeField]
    SkyboxInfoItem prefab;
    public static SkyboxInfoListManager instance { get; private set; }
    protected override float MouseSensetive { get { return 35; } }
    protected override float VerticalScrollFixed => 120f;

    public override bool MouseOn
    {
        get
        {
            Vector2 m = UserInputUtility.MousePositionv2;
            // The mouse counts as over the list only when x is beyond screen width minus 260 and y
            // lies between 30 and screen height minus 130.
            return m.x > Screen.width - 260 && m.y > 30 && m.y < Screen.height - 130;
        }
    }
    public override InfinityScrollDragableItem<SkyboxData> CreateItemPreview()
    {
        return null;
    }

    public override SkyboxData[] GetData()
    {
        SkyboxData[] result = new SkyboxData[VisionApp.assets.SkyboxTable.Count];
        VisionApp.assets.SkyboxTable.Values.CopyTo(result, 0);
        return result;
    }
    protected override void Awake()
    {
        instance = this;
        prefab.gameObject.SetActive(false);
    }
    private void Update()
    {
        if (Time.frameCount % 2 == 0)
        {
            Redisplay();
        }
    }
    private void FixedUpdate()
    {
        MouseScroll();
    }
}
