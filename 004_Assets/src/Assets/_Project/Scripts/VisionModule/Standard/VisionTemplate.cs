/*
 * Template data stored with the project: thumbnail text, favorite flag and access value.
 */
namespace Vision.Module
{
    /// <summary>
    /// 魅演3D将工程文件看作一个模板的一些附加数据描述
    /// </summary>
    public class VisionTemplate
    {
        /// <summary>
        /// 缩略图数据
        /// </summary>
        public string ThumbnailData { get; set; }
        /// <summary>
        /// 该模板被用户认为是喜欢的，这个记录将存储在模板数据库文件中，而不在工程文件中
        /// </summary>
        public bool isFavorite { get; set; }


        public int Access { get; set; }
        /// <summary>
        /// Not a favorite, and Access starts at 255.
        /// </summary>
        public VisionTemplate ()
        {
            isFavorite = false;
            Access = 255;
        }
    }
}
