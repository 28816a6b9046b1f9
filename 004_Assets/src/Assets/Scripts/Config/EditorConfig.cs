/*
 * A ScriptableObject asset that holds editor settings: a tag-to-sprite table, a
 * key-to-Chinese-text table, a selection highlight color and a menu panel sample. Both lookups
 * scan their table in order and return the first entry whose key matches exactly, using a
 * case-sensitive ordinal comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VisionManager.Assets;

namespace Vision.Config
{
    /// <summary>
    /// 逻辑引擎初始化配置
    /// 用于构建逻辑引擎显示资源的对应关系
    /// </summary>
    [CreateAssetMenu(fileName = "Data", menuName = "魅演配置/编辑器配置", order = 1)]
    public class EditorConfig : ScriptableObject
    {
        /// <summary>
        /// The tag-to-sprite table used by GetSpriteByName; when tags repeat, the earlier entry
        /// wins.
        /// </summary>
        [SerializeField]
        private SpriteReference[] GlobalSpriteMap;

        [SerializeField]
        private List<WordsTranslate> Chinese;

        [Tooltip("选中对象标识颜色")]
        public Color SelectionColor;

        public FloatMenuPanel MenuPanelSample;

        public Sprite GetSpriteByName(string spriteName)
        {
            for (int i = 0; i < this.GlobalSpriteMap.Length; i++)
            {
                if (GlobalSpriteMap[i].SpriteTag.Equals(spriteName))
                {
                    return GlobalSpriteMap[i].sprite;
                }
            }
            return null;
        }

        public string GetTranslateCH(string key)
        {
            for (int i = 0; i < Chinese.Count; i++)
            {
                if (string.Equals(Chinese[i].Key, key))
                {
                    return Chinese[i].Words;
                }
            }

            // When a key is not found, the key itself is stored as its own translation, so the
            // list grows by one entry for each key not seen before.
            WordsTranslate wordsTranslate = new WordsTranslate()
            {
                Key = key,
                Words = key
            };
            Chinese.Add(wordsTranslate);
            return key;
        }
    }

    [Serializable]
    public class SpriteReference
    {
        public string SpriteTag;
        public Sprite sprite;
    }
}
