/// <summary>
/// Scene object for a character. It creates its Timeline_character on first request, sized to the
/// editor timeline's current length, and returns that same instance afterwards.
/// </summary>
public class SceneObject_Character : SceneObject
{
    public Timeline_character CharacterTime => m_CharacterTime;

    private Timeline_character m_CharacterTime;

    private CharacterBehaviour m_CharacterCtrl;

    public CharacterBehaviour characterCtrl { get; }

    public override ITimeline GetTimelineObject()
    {
        if (m_CharacterTime==null)
        {
            CreateTimelineObj();
        }
        return CharacterTime;
    }

    private void CreateTimelineObj()
    {
        m_CharacterTime = new Timeline_character(VAEditor.Time.Length);
    }
}
