// Stand-in for Unity's Application, Screen, Input, Debug and AndroidJavaClass as a desktop player
// without a keyboard sees them: the Android-only paths stay unreached.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// The folder named by UNITY_DATA_PATH (read each time), else "data" beside the program.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.NeverSleep;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        // The stand-in player has no keyboard, so no key goes down.
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
        }
    }

    /// <summary>
    /// A desktop player has no Java VM: no class is found (GetRawClass gives zero) and calls fail.
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("no Java class " + className + " outside Android");
        }

        public void Dispose()
        {
        }
    }
}
