// Stand-in for UnityEngine.Application and RuntimePlatform: a player on Android, its folders beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static int targetFrameRate { get; set; } = -1;

        // The folder named by GAME_PERSISTENT_DATA_PATH, else "persistent" beside the program.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) { path = Path.Combine(AppContext.BaseDirectory, "persistent"); }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
}
