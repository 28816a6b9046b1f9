/*
 * Passes the character list request on to CharacterObjectDB.
 */
using System.Collections.Generic;

public class VADatabase
{
    public static List<CharacterObject> EnumCharacters()
    {
        return CharacterObjectDB.GetCharacters();
    }
}
