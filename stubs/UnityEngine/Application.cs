// Stand-in for Unity's Application and Screen: a 1280 x 720 screen, a data folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(AppContext.BaseDirectory, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // Tells every script the application is quitting, as the player does before it closes.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Runtime.SendToAll("OnApplicationQuit");
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
        }
    }
}
