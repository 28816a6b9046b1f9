/*
 * A ScriptableObject pairs a character's reset motion string with serializable appearance presets,
 * each listing the part paths to hide and to show.
 */
using System;
using UnityEngine;

namespace v3dCharacter.Character
{
    /// <summary>
    /// 角色的数据（随角色资源包一起打包的 ScriptableObject）：默认的周期动作，以及可选的外观预设和各预设的说明（下标一一对应）
    /// </summary>
    public class CharacterDataObject : ScriptableObject
    {
        /// <summary>默认动作（角色重置时执行的动作串）</summary>
        public string baseMotions;
        public CharacterOptions[] CharacterSelections;
        public string[] CharacterDesciptions;
    }

    /// <summary>
    /// 一个外观预设：要隐藏和要显示的部件，路径用 '/' 分隔，第一段是角色根物体
    /// </summary>
    [Serializable]
    public class CharacterOptions
    {
        /// <summary>
        /// Starts as an empty array rather than null, so a newly built preset hides and shows
        /// nothing.
        /// </summary>
        public string[] Hiden = new string[0];
        public string[] Shown = new string[0];
    }
}
