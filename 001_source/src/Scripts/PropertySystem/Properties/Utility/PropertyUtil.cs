/*
 * Shortcuts that create HieProperty_float instances, optionally bound to a setter and getter.
 */
using System;


public class PropertyUtil
{
    public static IProperty Float(Action<float> setter, Func<float> getter)
    {
        return new HieProperty_float() { Get = (getter), Set = setter };
    }

    public static IProperty Float()
    {
        return new HieProperty_float();
    }
}
