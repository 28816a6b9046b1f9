/// <summary>
/// Lists the kinds of number a numeric field can represent.
/// </summary>
public enum NumberFieldType
{
    Integer,
    Decimal,
    Degree,
    Radian,
    Percentage
}
