// Stand-in for the phone itself behind Xamarin.Essentials: the settings of the phone stand-in,
// read from environment variables.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    static class PhoneSettings
    {
        public static string Get(string name) =>
            string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(name)) ? null : Environment.GetEnvironmentVariable(name).Trim();

        // DEVICE_DATA: the folder of the phone's storage.
        public static string DataFolder =>
            Get("DEVICE_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrareVia.Phone");
    }
}
