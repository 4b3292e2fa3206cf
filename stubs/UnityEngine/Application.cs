// Stand-in for Unity's engine (UnityEngine.Application, UnityEngine.RuntimePlatform): platform facts
// and paths, set by the host (persistentDataPath, streamingAssetsPath, version, productName, platform).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer,
        WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, TizenPlayer, tvOS, OSXEditor, WindowsEditor, LinuxEditor
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer
            || platform == RuntimePlatform.TizenPlayer || platform == RuntimePlatform.WSAPlayerARM;
        public static string persistentDataPath { get; set; } = Path.GetFullPath("savedata");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only raises Engine.QuitRequested, whereas Unity's Quit closes the player itself.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Only prints the url, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }
}
