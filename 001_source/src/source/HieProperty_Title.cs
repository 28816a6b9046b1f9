/// <summary>
/// String property keyed "title" with no getter or setter of its own.
/// </summary>
public class HieProperty_Title : Property<string>
{
    public override string PropertyType => "title";
}
