// Stand-in for Xamarin.Essentials' DeviceInfo, DevicePlatform, DeviceDisplay and VersionTracking:
// the platform is DEVICE_PLATFORM (Android or iOS), the screen a 1080 x 1920 phone, and the
// version that of the running program.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Any DEVICE_PLATFORM other than iOS, including none, gives Android here;
        /// Xamarin.Essentials reports the device's real platform and also has values such as UWP
        /// and Unknown.
        /// </summary>
        public static DevicePlatform Platform =>
            string.Equals(PhoneSettings.Get("DEVICE_PLATFORM"), "iOS", StringComparison.OrdinalIgnoreCase) ? DevicePlatform.iOS : DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        // In pixels.
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 2.625);
    }

    public static class VersionTracking
    {
        static Version Version => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version;

        public static string CurrentVersion => Version.ToString(3);
        public static string CurrentBuild => Version.Revision.ToString();
    }
}
