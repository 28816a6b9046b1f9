/*
 * Subtitle row, key widget, clip type and channel for the timeline. The row keeps its subtitle
 * scene object, keys are pooled by showing and hiding their GameObject, and each clip carries a
 * text. The channel hides its pool template in Start, and its menu offers a single entry with no
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimelineGUI_Subtitle : TimelineHierarchy
  {
    private SubtitleSceneObject2D Reference;
    internal override void SetReference(ISceneObject obj)
    {
      Reference = obj as SubtitleSceneObject2D;
    }
  }

public class TimelineGUI_Subtitle_ChannelKey_Subline : TimelineChannelKey<SubtitleDatas>, IRecyclable
  {
    public void Prepare()
    {
      base.gameObject.SetActive(true);
    }
    public void Recycle()
    {
      base.gameObject.SetActive(false);
    }
  }

public class SubtitleDatas : TimeChannelClip
  {
    public string Text { get; set; }
  }

public class TimelineGUI_Subtitle_Channel : TimelineHierarchy_Chanel,
  IMenuDataProvider
  {
    [SerializeField]
    private DataStruct ds = new DataStruct();
    private class SubtitleTimeChannel : TimeChannel
    {
    }
    private void Start()
    {
      // Recycle deactivates the template so that it never shows in the channel.
      ds.prefab.Recycle();
    }

    public System.Collections.Generic.IEnumerable<popupmenudata> GetMenu()
    {
      return new popupmenudata[] 
      {
        new popupmenudata{ txt = "插入字幕"}
      };
    }

    public void Ev__ShowMenu()
    {
      VisionPopupMenu.DrawMenu(this);
    }
     
    [Serializable]
    private class DataStruct : UIPanelDataStruct<TimelineGUI_Subtitle_ChannelKey_Subline>
    {
      /// <summary>
      /// Every key counts as visible to the pool.
      /// </summary>
      protected override Func<TimelineGUI_Subtitle_ChannelKey_Subline, bool> checkInVisibleMethod => (obj) =>
      {
        return true;
      };
    }
  }
