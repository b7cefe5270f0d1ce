// Stand-in for the Unity engine: Input (set by the host), location service, Camera, Screen, Application, SystemInfo.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum KeyCode { None, Space, Escape }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public enum ScreenOrientation { Portrait, LandscapeLeft, Landscape }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Desktop }
    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class Input
    {
        static KeyCode key;
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; private set; }
        public static LocationService location { get; internal set; } = new LocationService();

        public static bool GetKeyDown(KeyCode k) => k == key && k != KeyCode.None;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static void PressKey(KeyCode k) => key = k;
        public static void Touch(Vector3 screenPos) { mousePosition = screenPos; mouseDown = true; touchCount = 1; }
        internal static void Clear() { key = KeyCode.None; mouseDown = false; touchCount = 0; }
    }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy;
        public double timestamp;
    }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus status { get; set; }
        public LocationInfo lastData { get; set; }
        public void Start() { if (status == LocationServiceStatus.Stopped) status = LocationServiceStatus.Initializing; }
        public void Stop() => status = LocationServiceStatus.Stopped;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Unity's Camera.main returns only an enabled camera; this stub does not check whether the
        /// camera is enabled.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        /// <summary>
        /// Unity maps screen pixels to world space through the camera; this stub returns the
        /// position unchanged.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// The stub always reports a 1920 by 1080 screen, whatever the real display is.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class Application
    {
        public static bool quitCalled;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor => false;
        public static RuntimePlatform platform { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Unity's Quit closes the player; this stub only sets quitCalled, so the process keeps
        /// running and exitCode is ignored.
        /// </summary>
        public static void Quit(int exitCode = 0) => quitCalled = true;
    }

    public static class SystemInfo
    {
        static string Read(string path, string fallback) => File.Exists(path) ? File.ReadAllText(path).Trim() : fallback;
        public static string deviceModel => Read("/sys/devices/virtual/dmi/id/product_name", RuntimeInformation.OSArchitecture.ToString());
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => Read("/etc/machine-id", Environment.MachineName);
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "";
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null }
}
