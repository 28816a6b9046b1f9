/// <summary>
/// 编辑器的主设置面板：由菜单打开（SetOn），打开时镜头与 2D 编辑区不响应操作
/// </summary>
public class MainSettingPanel : EditorPanel<MainSettingPanel>
{
    public static MainSettingPanel singleton => instance;
}
