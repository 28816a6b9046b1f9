/*
 * Exposes the currently loaded workbench's VisionGroup array as a list for data binding, and keeps
 * the binders already on screen in _AlreadyDisplay. Each frame Update runs three passes in fixed
 * order: it scans the data list, compares it with what is already displayed, then handles the
 * result of that comparison.
 */
#region System
using System.Collections.Generic;
#endregion

#region Unity
using UnityEngine;
#endregion

#region CalraRio.Module.INFS
using CalraRio.Module.INFS;
#endregion

#region Vision.Module
using Vision.Module;
#endregion
#region namespace VisionCanvas
namespace UnityEngine
{
    /// <summary>
    ///  预制的数据绑定缓冲层（强功能层）
    /// </summary>
    public partial class CanvasPreviewController : MonoBehaviour, IINFSParent<VisionGroup>
    {

        #region 数据
        /// <summary>
        /// 含有数据的是绑定了信息的
        /// _already shown.
        /// </summary>
        public List<DataBinder<VisionGroup>> _AlreadyDisplay = new List<DataBinder<VisionGroup>>();
        #endregion
        #region 实现接口
        public List<VisionGroup> DataCollection
        {
            get
            {
                // Builds a new list on every read, so changing the returned list does not change
                // the loaded data. With nothing loaded it returns an empty list.
                List<VisionGroup> list = new List<VisionGroup>();
                if (VisionWorkBench.CurrentLoaded != null)
                {
                    list.AddRange(VisionWorkBench.CurrentLoaded.Data);
                }
                return list;
            }
            set
            {
                // Replaces the loaded array with an array built from the given list. The
                // assignment is silently skipped when nothing is loaded.
                if (VisionWorkBench.CurrentLoaded != null)
                    VisionWorkBench.CurrentLoaded.Data = value.ToArray();
            }
        }

        public List<DataBinder<VisionGroup>> AlreadyDisplay => _AlreadyDisplay;
        #endregion
        #region 系统方法
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            ScanDataList();
            CompareAlreadyHasDisplayed();
            HandleSCResult();
        }
        #endregion
    }
}
#endregion
