/// <summary>
/// Integer variant of the button-driven number field; subclasses supply the conversions.
/// </summary>
public abstract class UINumberBox : UINunberField<int>
{
}
