/*
 * Keeps a static list of receivers. Registering first removes that same receiver and every
 * receiver marked for destruction, then appends it, so re-registering moves it to the end.
 */
using System.Collections.Generic;

namespace CalraRio.Notifications
{
    /// <summary>
    /// 通知中心：登记接收者（同一接收者只登记一次，标记为销毁的在登记时除名）
    /// </summary>
    public static class Notification
    {
        private static readonly List<INotificationReceiver> receivers = new List<INotificationReceiver>();

        public static void Register(INotificationReceiver receiver)
        {
            receivers.RemoveAll(r => r == receiver || r.MarkAsDestroy());
            receivers.Add(receiver);
        }
    }
}
