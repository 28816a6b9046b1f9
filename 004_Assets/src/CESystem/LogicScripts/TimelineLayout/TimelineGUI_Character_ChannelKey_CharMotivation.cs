/*
 * Timeline key widget for one path clip, pooled through Prepare and Recycle. SetData places it by
 * the clip's center and length; the label shows the path length normally and the duration while
 * hovered. Each frame while hovered, it fades in the left or right edge graphic when the pointer
 * is near that edge and hides the background. The right-click menu shows the duration and opens
 * either the property popup or PathEditor on the clip's path.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TimelineHierarchy;
using static TimelineGUI_Character_Chanel;

public class TimelineGUI_Character_ChannelKey_CharMotivation : TimelineChannelKey<TimelineGUI_Character_Chanel.ChannelClip_MotivationClip>,IRecyclable
{
  [SerializeField]
  private Text txt;
  [SerializeField]
  private Graphic bg;
  [SerializeField]
  private Graphic left;
  [SerializeField]
  private Graphic right;
  private void Update()
  {
    if (isHover)
    {
      float mousePivot = anchorPositionOrigin.x + VAEditor.TotalGUIOffset + 252;
      float posOffset = UserInputUtility.MousePositionv2.x - mousePivot;
      // posOffset is the pointer's signed distance from the key's anchor. With a width of 100 and
      // a range of 10, an offset of 35 leaves 15 > 10 and both edges fade out, while an offset of
      // 45 leaves 5 and the right edge fades in.
      if (sizeOrigin.x / 2 - Mathf.Abs(posOffset) > resizeSensertiveRange)
      {
        bg.CrossFadeAlpha(0, 0.1f,true);
        left.CrossFadeAlpha(0, 0.1f,true);
        right.CrossFadeAlpha(0, 0.1f,true);
      }
      else
      {
        if (posOffset > 0)
        {
          bg.CrossFadeAlpha(0, 0.1f,true);
          left.CrossFadeAlpha(0, 0.1f,true);
          right.CrossFadeAlpha(1, 0.1f,true);
        }
        else
        {
          bg.CrossFadeAlpha(0, 0.1f,true);
          left.CrossFadeAlpha(1, 0.1f,true);
          right.CrossFadeAlpha(0, 0.1f,true);
        }
      }
    }
    else
    {
      // When not hovered, only the background fades back in; the edge graphics keep their last
      // alpha.
      bg.CrossFadeAlpha(1, 0.1f,true);
    }
  }

  public void EvRightClick()
  {
    VisionPopupMenu.DrawMenu(GetRightClickMenu());
  }

  private popupmenudata[] GetRightClickMenu()
  {
    return new popupmenudata[]
    {
      new popupmenudata{txt = GetlengthString(),sortIndex = 0},
      new popupmenudata{txt = "调整长度位置",action = SetProperties ,sortIndex = 10},
      new popupmenudata{txt = "调整线路",action = ReEditPath ,sortIndex = 10}
    };
  }

  private void ReEditPath()
  {
    var clip = Reference;
    PathEditor.Singleton.EnablePathEditor(clip.Path, CommitPathData , PathEditor.Mode.Edit);
  }

  private void CommitPathData()
  {
    Debug.Log("finished re-edit path");
  }

  private void SetProperties()
  {
    ChannelPathKeySamplePropertiesPopup.Enable(Reference, GetSuitableHeight());
  }

  private float GetSuitableHeight()
  {
    return ((transform.parent.parent.parent.parent as RectTransform).anchoredPosition.y + 30);
  }

  private string GetlengthString()
  {
    return $"时长:{Reference.Length.ToString("F")}s";
  }

  public void Prepare()
  {
    base.gameObject.SetActive(true);
  }
  
  public void Recycle()
  {
    base.gameObject.SetActive(false);
  }

  internal void SetData(ChannelClip_MotivationClip motion)
  {
    Reference = motion;
    Vector2 v2 = Rect.anchoredPosition;
    v2.x = VAEditor.GetWidthByTimespan(motion.Center);
    Rect.anchoredPosition = v2;
    Vector2 size = Rect.sizeDelta;
    size.x = VAEditor.GetWidthByTimespan(motion.Length);
    Rect.sizeDelta = size;
    PointerExit();
  }

  /// <summary>
  /// After any channel change this shows the duration, even when the pointer is not over the key.
  /// </summary>
  protected override void OnValidateChannel()
  {
    base.OnValidateChannel();
    PointerEnter();
  }


  protected override void PointerEnter()
  {
    txt.text = $"{Reference.Length.ToString("F")}秒";
  }

  protected override void PointerExit()
  {
    // The null-conditional yields an empty number when no clip is bound.
    txt.text = $"移动路劲:{Reference?.PathLength.ToString("F")}米";
  }

}
