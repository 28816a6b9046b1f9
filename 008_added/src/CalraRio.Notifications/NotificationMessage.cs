/*
 * A notification that carries only the name fixed at construction.
 */
namespace CalraRio.Notifications
{
    /// <summary>
    /// 一条通知（如 "PopupPanel"：有弹出面板打开）
    /// </summary>
    public class NotificationMessage
    {
        public string Name { get; }

        public NotificationMessage(string name)
        {
            Name = name;
        }
    }
}
