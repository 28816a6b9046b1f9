using UnityEngine;

/// <summary>
/// 一排开关按钮（文字面板“高级”页的填色方式）；面板只把它当作序列化字段持有。
/// </summary>
public class ToggleButtons : MonoBehaviour
{
}
