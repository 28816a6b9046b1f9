/*
 * Descriptive project metadata. Each new instance gets a fresh short uid and the current local
 * time.
 */
using System;

namespace Vision.Module
{
    public class VisionProjectInfo
    {
        public string uid { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 最后的编辑时间
        /// </summary>
        public DateTime FinalEditTime { get; set; }
        /// <summary>
        /// 用于分类的属性
        /// </summary>
        public string[] Tags { get; set; }

        public int Access { get; set; }

        /// <summary>
        /// The two DateTime.Now calls are separate, so the times can differ slightly. Access starts
        /// at 255.
        /// </summary>
        public VisionProjectInfo ()
        {
            ProjectName = "魅演3D项目";
            CreateTime = DateTime.Now;
            FinalEditTime = DateTime.Now;
            Access = 255;
			uid = UidGenerator.GetShortId ();
        }
    }
}
