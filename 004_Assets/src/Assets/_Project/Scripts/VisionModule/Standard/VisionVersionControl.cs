/*
 * Versions written into a project: the editor version that saved it and the player version it
 * targets, each with an optional fallback list.
 */
namespace Vision.Module
{
    /// <summary>
    /// 版本控制类
    /// </summary>
    public class VisionVersionControl
    {
        #region 写入编辑器的版本
        /// <summary>
        /// 写入编辑器版本
        /// </summary>
        public VisionEditorVersion Editor { get; set; }
        /// <summary>
        /// 高版本的播放器无法正常支持该文件版本时候，调用该数组退至最佳匹配
        /// </summary>
        public VisionEditorVersion[] EditorFallback { get; set; }
        #endregion

        #region 播放器最小支持版本
        /// <summary>
        /// 播放器最小支持版本
        /// </summary>
        public VisionPlayerVersion Player { get; set; }
        /// <summary>
        /// 播放器退版本，用编辑器版本倒推一个相符的元数据，详见<see cref="VisionProject"/>中内容
        /// </summary>
        public VisionPlayerVersion[] PlayerFallback { get; set; }
        #endregion
        public VisionVersionControl ()
        {
            Editor = new VisionEditorVersion ();
            Player = new VisionPlayerVersion ();
        }


    }
}
