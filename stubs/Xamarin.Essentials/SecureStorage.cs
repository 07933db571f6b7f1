// Stand-in for Xamarin.Essentials.SecureStorage: the phone's keychain is a JSON file in DEVICE_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object gate = new object();

        /// <summary>
        /// Values are kept as plain, unencrypted JSON in this file, whereas Xamarin.Essentials
        /// keeps them in the iOS Keychain or encrypts them with an Android Keystore key.
        /// </summary>
        static string FilePath => Path.Combine(PhoneSettings.DataFolder, "securestorage.json");

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();

        static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(PhoneSettings.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            // A keychain stores no null value.
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (gate)
                Write(new Dictionary<string, string>());
        }
    }
}
