/*
 * Returns a new, empty trigger list on every call.
 */
using System.Collections.Generic;

public class PlayerTriggerDetection
{
    public static List<IPlayerTrigger> Detecte()
    {
        return new List<IPlayerTrigger>();
    }
}
