/*
 * Float property keyed "range" with bounds that HiePropertyDrawer_range uses as slider limits.
 */
using System;


public class HieProperty_Range : Property<float>
{
    public override string PropertyType => "range";

    public float MinValue { get; private set; }
    public float MaxValue { get; private set; }

    /// <summary>
    /// MinValue and MaxValue stay 0 here and cannot change later, since their setters are private.
    /// </summary>
    public HieProperty_Range() { }

    public HieProperty_Range(Func<float> gets, Action<float> sets, float min = 0f, float max = 1f)
    {
        this.Get = gets;
        this.Set = sets;
        this.MinValue = min;
        this.MaxValue = max;
    }
}
