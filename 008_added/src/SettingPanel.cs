/// <summary>
/// 设置面板：编辑器面板，其设置由 ApplyConfig 应用（确定按钮，或关闭时确认保存）
/// </summary>
public abstract class SettingPanel<T> : EditorPanel<T> where T : SettingPanel<T>
{
    internal abstract void ApplyConfig();
}
