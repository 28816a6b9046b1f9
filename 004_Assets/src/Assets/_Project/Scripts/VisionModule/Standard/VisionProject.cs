/*
 * Root of a saved project: info, author, versions, groups, template, display settings, playables
 * and text payloads. ClearB64Data empties the large text fields so the project can be handled
 * without them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace Vision.Module
{
    /// <summary>
    /// 魅演3D工程的标准格式
    /// </summary>
    public class VisionProject
    {
        /// <summary>
        /// 项目说明，名称等信息
        /// </summary>
        public VisionProjectInfo ProjectInfo { get; set; }
        /// <summary>
        /// 工程作者的信息
        /// </summary>
        public VisionAuthor Author { get; set; }
        /// <summary>
        /// 本工程所使用的魅演3D编辑器的各个级别的最大版本号
        /// </summary>
        public VisionVersionControl Version { get; set; }
        /// <summary>
        /// 工程数据
        /// </summary>
        public VisionGroup[] Data { get; set; }
        /// <summary>
        /// 工程本身被设置为模板的一些属性
        /// </summary>
        public VisionTemplate Template { get; set; }
        /// <summary>
        /// 3d素材依赖关系描述文件
        /// </summary>
        public string Dependence { get; set; }
        /// <summary>
        /// 在运行时, 启动渲染流程进行的一些设置，如是非开启SRP，是否进行多色空间处理等。
        /// </summary>
        public VisionDisplaySetting DisplaySetting { get; set; }
        /// <summary>
        /// 工程使用的skybox配置
        /// </summary>
        [Obsolete("do not use any more" )]
        public SkyboxInfo SkyBox { get; set; }
        /// <summary>
        /// 该项目中存在阳光的配置
        /// </summary>
        public VisionLight Sunlight { get; set; }
        /// <summary>
        /// 该文档使用到的3D模型
        /// </summary>
        public string Models { get; set; }
        /// <summary>
        /// 动作库
        /// </summary>
        public List<VisionPlayable> Playbles { get; set; }
        /// <summary>
        /// 编辑器各模块的配置信
        /// </summary>
        public VisionModuleEditor EditorModule { get; set; }

        /// <summary>
        /// Calls VisionApp on every read with a fixed argument. The result is not stored.
        /// </summary>
        public bool waterMarkRemove { get { return VisionApp.AccessRightNowindow ("1,2,3"); } }

        /// <summary>
        /// Data, Sunlight, EditorModule, SkyBox, Dependence and Models start null.
        /// </summary>
        public VisionProject ()
        {
            ProjectInfo = new VisionProjectInfo ();
            Author = new VisionAuthor ();
            Version = new VisionVersionControl ();
            Template = new VisionTemplate ();
            Playbles = new List<VisionPlayable> ();
            DisplaySetting = new VisionDisplaySetting ();
        }

        /// <summary>
        /// Blanks Dependence, Models and each playable's thumbnail, in place. Every playable must
        /// have a non-null ObjectInfo.
        /// </summary>
        public void ClearB64Data()
        {
            Dependence = string.Empty;
            Models = string.Empty;
            foreach (var play in Playbles)
            {
                play.ObjectInfo.Thumbnail = string.Empty;
            }
        }
        /// <summary>
        /// Returns this same instance, not a copy.
        /// </summary>
        public VisionProject GetFullProject () {
            return this;
        }
    }
}
