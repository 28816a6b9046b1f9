/*
 * Removes every entry whose pair matches. Keys are collected first because a Dictionary cannot be
 * changed while it is being enumerated.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 字典的扩展方法（与 ArrayHelper 的 GetPair/TryGetPair 配套）
    /// </summary>
    public static class DictionaryHelper
    {
        /// <summary>
        /// 移除所有满足条件的键值对
        /// </summary>
        public static void RemoveWhere<K, V>(this Dictionary<K, V> dic, Predicate<KeyValuePair<K, V>> match)
        {
            // match is called once per entry, before any entry is removed.
            var keys = new List<K>();
            foreach (var pair in dic)
                if (match(pair))
                    keys.Add(pair.Key);
            foreach (var key in keys)
                dic.Remove(key);
        }
    }
}
