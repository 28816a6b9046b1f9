/*
 * TimeSpan property keyed "timespan" that binds no getter or setter itself.
 */
using System;

public class HieProperty_Time : Property<TimeSpan>
{
    public override string PropertyType => "timespan";
}
