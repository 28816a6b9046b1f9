/*
 * Groups a character's data object, its scene GameObject and its thumbnail texture in public
 * fields with no behavior.
 */
using UnityEngine;
using v3dCharacter.Character;

public class CharacterObject
{
    public CharacterDataObject m_data_obj;
    public GameObject Character;
    public Texture2D thumbnail;
}
