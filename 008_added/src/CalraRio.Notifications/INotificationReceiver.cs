/*
 * Contract for receivers: the messages they want, an identity, a destroy flag that Notification
 * checks, and Handle.
 */
namespace CalraRio.Notifications
{
    /// <summary>
    /// 通知的接收者：声明关心的消息名，处理收到的消息；MarkAsDestroy 为真时从通知中心除名
    /// </summary>
    public interface INotificationReceiver
    {
        string Name { get; }
        int UID { get; }
        string[] GetInterestedMessages();
        bool MarkAsDestroy();
        void Handle(NotificationMessage message);
    }
}
