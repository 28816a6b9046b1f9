namespace Vision.Module
{
    /// <summary>
    /// 魅演3D的作者记录信息我们做了精细化，如果通用软件使用该业务场景可以直接移植。
    /// </summary>
    public class VisionAuthor
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 打标的邮箱地址
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 个人网站或者组织网站地址
        /// </summary>
        public string WebSite { get; set; }
        /// <summary>
        /// 对个人或组织的大致描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Every field starts with preset text and is never null.
        /// </summary>
        public VisionAuthor ()
        {
            Name = "示例科技有限公司";
            Email = "contact@studio.example";
            WebSite = "studio.example";
            Description = "一家强大的高新技术企业";
        }
    }
}
