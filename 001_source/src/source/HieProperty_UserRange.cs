/*
 * Float property keyed "userrange", bound to the given getter and setter.
 */
using System;

public class HieProperty_UserRange : Property<float>
{
    public override string PropertyType => "userrange";

    public HieProperty_UserRange(Func<float> gets, Action<float> sets)
    {
        Get = gets;
        Set = sets;
    }
}
