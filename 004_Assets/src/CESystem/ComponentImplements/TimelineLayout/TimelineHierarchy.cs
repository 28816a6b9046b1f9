/*
 * Base for a pooled timeline hierarchy row. It holds a logo, a title field and its timeline, and
 * Prepare and Recycle show and hide its GameObject. Subclasses bind their scene object in
 * SetReference.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TimelineHierarchy : MonoBehaviour,
  IRecyclable
{
  [SerializeField]
  protected Image m_LogoImage;
  [SerializeField]
  protected InputField m_TitleInputField;
  protected ITimeline m_Timeline;

  internal abstract void SetReference(ISceneObject obj);

  public virtual TimelineHierarchy_Chanel Chanel { get; set; }
  public virtual ITimeline Timeline => m_Timeline;

  public virtual void Prepare()
  {
    base.gameObject.SetActive(true);
  }

  public void Recycle()
  {
    base.gameObject.SetActive(false);
  }

  public virtual void SetTimeline(ITimeline tl)
  {
    m_Timeline = tl;
  }
}
