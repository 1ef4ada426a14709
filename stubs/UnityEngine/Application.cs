// Stand-in for Unity's UnityEngine.Application, Screen, Handheld and platform enums (engine not rebuilt; see README "Stand-ins").
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's application, screen and handheld statics with fixed answers: the game
    /// always reports itself as a playing Android build, and the screen starts at 1080 by 1920.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }


    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.example.snowballbattle";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        // GAME_LANGUAGE (a SystemLanguage name) overrides the default English.
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>The data folder: env GAME_DATA_DIR (default ./playerdata), absolute, created on read.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d.Length > 0 ? d : "playerdata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>
        /// Only writes the address to standard output, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

        // Answers with an id generated once and kept in the data folder.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            string file = Path.Combine(persistentDataPath, "advertising-id.txt");
            if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString());
            string id = File.ReadAllText(file).Trim();
            Engine.Guard(() => callback(id, true, ""));
            return true;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only writes a line to standard output, where Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => Console.Out.WriteLine("Vibrate");
    }
}
