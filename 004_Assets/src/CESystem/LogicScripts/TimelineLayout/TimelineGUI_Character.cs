/// <summary>
/// Hierarchy row for a character. On Start it has its channel attach to the timeline and point back
/// to this row, and Ctrl exposes the bound scene object's root as the character controller. Setting
/// a timeline raises a dirty flag that the next Update clears, and a channel of another type is
/// stored as null.
/// </summary>
public class TimelineGUI_Character : TimelineHierarchy
{
  private bool isDirty;
  private TimelineGUI_Character_Chanel m_Chanel;
  private SceneObject_Character SceneObject;

  public CharacterBehaviour Ctrl => this.SceneObject.Root as CharacterBehaviour;

  public TimelineGUI_Character_Chanel ChanelMain => m_Chanel;

  public override TimelineHierarchy_Chanel Chanel
  {
    get => m_Chanel;
    set => m_Chanel = value as TimelineGUI_Character_Chanel;
  }

  private void Start()
  {
    m_Chanel.InitializeTimeline();
    m_Chanel.SetHierarchyItem(this);
  }

  private void Update()
  {
    if (isDirty)
    {
      ClearDirty();
    }
  }

  private void ClearDirty()
  {
    isDirty = false;
  }

  public override void SetTimeline(ITimeline tl)
  {
    m_Timeline = tl;
    SetDirty();
  }

  private void SetDirty()
  {
    isDirty = true;
  }

  internal override void SetReference(ISceneObject obj)
  {
    SceneObject = obj as SceneObject_Character;
  }
}
