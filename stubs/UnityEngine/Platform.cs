// Stands in for UnityEngine's device side: Screen, SystemInfo, Touch, the Android bridge, Social and the inspector attributes.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Screen
    {
        // A landscape phone.
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class SystemInfo
    {
        // Megabytes.
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Nothing Android here: every call answers the default.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        // Not signed in until a platform that signs in is made active.
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }

        /// <summary>
        /// Shows nothing, where Unity hands the call to the active platform.
        /// </summary>
        public static void ShowAchievementsUI() { }

        public static void ShowLeaderboardUI() { }

        // No platform here reports anything.
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }

        /// <summary>
        /// Also calls back false at once without asking Active, where Unity forwards the report to
        /// the active platform.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class HideInInspector : Attribute { }

    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}
