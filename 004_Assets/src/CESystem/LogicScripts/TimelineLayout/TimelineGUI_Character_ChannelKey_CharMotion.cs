/*
 * Timeline key widget for one animation clip. SetMotion binds the clip, and Redraw places the
 * widget at the clip's center and sizes it by the clip's length, both converted to widths by
 * VAEditor. The label shows the display name normally and the length in seconds while hovered, and
 * the right-click menu opens the motion property editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TimelineGUI_Character_ChannelKey_CharMotion : TimelineChannelKey<TimelineGUI_Character_Chanel.ChanelClip_MotionClip>,IRecyclable,
  IMenuDataProvider
{
  [SerializeField]
  private Text txt;

  public void Ev_RightClick()
  {
    VisionPopupMenu.DrawMenu(this);

  }

  public IEnumerable<popupmenudata> GetMenu()
  {
    return new popupmenudata[]
    {
      new popupmenudata { txt = "调整时间长度",sortIndex = 0,action = FixAnimationLength }
    };
  }

  private void FixAnimationLength()
  {
    VAEditor.Editor.ModifyMotionProperties(Reference, this);
  }
  
  public void Prepare()
  {
    base.gameObject.SetActive(true);
  }
  
  public void Recycle()
  {
    base.gameObject.SetActive(false);
  }
  public void SetMotion(TimelineGUI_Character_Chanel.ChanelClip_MotionClip motion)
  {
    Reference = motion;
    Redraw();
  }

  internal void Redraw()
  {
    txt.text = Reference.DisplayName;
    Vector2 v2 = Rect.anchoredPosition;
    v2.x = VAEditor.GetWidthByTimespan(Reference.Center);
    Rect.anchoredPosition = v2;
    Vector2 size = Rect.sizeDelta;
    size.x = VAEditor.GetWidthByTimespan(Reference.Length);
    Rect.sizeDelta = size;
  }

  protected override void PointerExit()
  {
    txt.text = Reference.DisplayName;
  }

  protected override void PointerEnter()
  {
    txt.text = $"{Reference.Length.ToString("F")}秒";
  }

  /// <summary>
  /// Refreshes the hover label after a channel change, but only while the pointer is over the key.
  /// </summary>
  protected override void OnValidateChannel()
  {
    base.OnValidateChannel();
    if (isHover)
    {
      PointerEnter();
    }
  }
}
