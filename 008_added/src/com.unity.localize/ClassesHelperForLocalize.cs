/*
 * Extension methods that pair a Transform with a TransformData snapshot. CreateData reads the
 * transform into a new snapshot and FromData writes one back, both through TransformData.
 */
using UnityEngine;

namespace com.unity.localize
{
    /// <summary>
    /// 变换与其数据之间的转换
    /// </summary>
    public static class ClassesHelperForLocalize
    {
        /// <summary>
        /// 用数据还原变换
        /// </summary>
        public static void FromData(this Transform transform, TransformData data) => data.WriteToTransform(transform);

        /// <summary>
        /// 从变换创建数据
        /// </summary>
        public static TransformData CreateData(this Transform transform)
        {
            var data = new TransformData();
            data.ReadFromTransform(transform);
            return data;
        }
    }
}
