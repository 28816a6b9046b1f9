using UnityEngine;

namespace Vision.Config
{
    /// <summary>
    /// 浮动菜单面板（编辑器配置引用的菜单样板）
    /// </summary>
    public class FloatMenuPanel : MonoBehaviour
    {
    }
}
