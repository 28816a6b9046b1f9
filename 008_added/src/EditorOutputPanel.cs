/// <summary>
/// 输出面板：放着输出 exe 与输出视频的设置窗口（OutputConfigWindow），可转到主设置面板（关闭设置后回到这里）。
/// </summary>
public class EditorOutputPanel : EditorPanel<EditorOutputPanel>
{
    public void OpenSystemSettingPanel()
    {
        // Passing this panel lets the setting panel come back here when it is closed.
        MainSettingPanel.singleton.SetOn(this);
    }
}
