using UnityEngine;

namespace Vision.Module
{
    /// <summary>
    /// 所有Vision素材的基类
    /// </summary>
    public class VisionItem
    {
        /// <summary>
        /// 该对象的唯一标识符
        /// </summary>
        public string uid { get; set; }
        /// <summary>
        /// 缩放指示
        /// </summary>
        public virtual Vector3 Size { get; set; }
        /// <summary>
        /// 位置指示
        /// </summary>
        public TransformData location { get; set; }
        /// <summary>
        /// 在层级视图中的次序
        /// </summary>
        public int HierarchyIndex { get; set; }
        /// <summary>
        /// 所在分组的次序
        /// </summary>
        public int GroupIndex { get; set; }
        /// <summary>
        /// 对象的显示名
        /// </summary>
        public string DisplayName { get; set; } = "VisionObject";

        /// <summary>
        /// 构造函数，默认会进行一次UID的生成
        /// </summary>
        public VisionItem()
        {
            // Every derived constructor shown here calls GenerateUid again, so the "item_" id is
            // always replaced.
            location = new TransformData();
            GenerateUid("item_");
        }
        /// <summary>
        /// 生成一个该对象的UID，如果已经存在了UID将会覆盖
        /// </summary>
        internal void GenerateUid(string type= "item_")
        {
            // Overwrites any existing uid.
            uid = UidGenerator.GetId(type);
        }
    }
}
