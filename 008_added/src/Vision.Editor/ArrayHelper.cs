/*
 * Helpers for editor list data.
 */
using System;

namespace Vision.Editor
{
    /// <summary>
    /// 编辑器列表数据的辅助方法
    /// </summary>
    public static class ArrayHelper
    {
        /// <summary>
        /// 移除容器中所有满足条件的条目
        /// </summary>
        public static void RemoveWhere<T>(DataContainer<T> container, Func<T, bool> match) where T : IPanelItem
        {
            // Walking backward keeps the indices still to visit valid after each removal.
            for (int i = container.Count - 1; i >= 0; i--)
            {
                if (match(container.PeekAt(i)))
                    container.Remove(container.PeekAt(i));
            }
        }
    }
}
