/*
 * Sets the static HostReady flag when a line starts with "host" and claims that line. Any other
 * line, including null or empty, passes on.
 */
using System;

public class ApplicationStateReader : IStringHandler
{
    public static bool HostReady = false;
    public bool HandleString(string txt)
    {
        if (string.IsNullOrEmpty(txt))
        {
            return false;
        }
        if (txt.StartsWith("host"))
        {
            HostReady= true;
            return true;
        }
        return false;

    }
}
