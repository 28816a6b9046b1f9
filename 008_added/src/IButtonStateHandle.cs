using UnityEngine;

/// <summary>
/// 随按钮状态（正常、高亮、按下、不可用）改变外观的部件，由 UserButtonStyle 在按钮状态改变时调用
/// </summary>
public abstract class IButtonStateHandle : MonoBehaviour
{
    public abstract void Handler(ButtonStates states);
}
