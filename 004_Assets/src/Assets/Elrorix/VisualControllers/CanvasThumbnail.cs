using UnityEngine.EventSystems;
using UnityEngine.UI;
#region namespace UnityEngine 画布缩略图
namespace UnityEngine
{
    /// <summary>
    /// 画布缩略图
    /// Workbench [*] 1
    /// CanvasThumbnail 1 [?] 1
    /// MVC [?]  1
    /// 
    /// 提供对画面的操控
    /// 包括 预览 拖动 双击打开
    ///      当前选中状态 
    /// </summary>
    public abstract class CanvasThumbnail : UserDragMoveObject
    {
        #region Abstract Methods
        /// <summary>
        /// Each concrete thumbnail binds to the canvas it previews.
        /// </summary>
        public abstract void SetReference(Vision.Module.VisionCanvas framePack);
        #endregion

        #region Interface Implements
        /// <summary>
        /// Writes the thumbnail's index back to the project.
        /// </summary>
        internal abstract void ApplyIndexToProject();
        #endregion
    }
}
#endregion
