// Stands in for the UTNotifications local/push notification SDK: initialising only writes a log line.
namespace UTNotifications
{
    public class Manager
    {
        public static Manager Instance { get; } = new Manager();

        public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            UnityEngine.Debug.Log("Notifications: Initialize(" + willHandleReceivedNotifications + ", " + startId + ", " + incrementalId + ")");
        }
    }
}
