// Stand-in for MonkeyCache.FileStore's Barrel: a cache of JSON values with an expiry, one file a key
// under DEVICE_DATA/<ApplicationId>.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        static readonly Barrel current = new Barrel();
        static readonly object gate = new object();

        Barrel() { }

        public static string ApplicationId { get; set; }

        public static Barrel Current
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ApplicationId))
                    throw new InvalidOperationException("Barrel.ApplicationId must be set before Barrel.Current is used.");
                return current;
            }
        }

        class Entry
        {
            public DateTime ExpiresUtc { get; set; }
            public string Contents { get; set; }
        }

        static string PathOf(string key)
        {
            var dataFolder = Environment.GetEnvironmentVariable("DEVICE_DATA");
            if (string.IsNullOrWhiteSpace(dataFolder))
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrareVia.Phone");
            using (var sha = SHA256.Create())
            {
                var name = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("x2")));
                return Path.Combine(dataFolder.Trim(), ApplicationId, name + ".json");
            }
        }

        static Entry Read(string key)
        {
            var path = PathOf(key);
            lock (gate)
                return File.Exists(path) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path)) : null;
        }

        public bool IsExpired(string key) => Read(key) is Entry entry ? entry.ExpiresUtc < DateTime.UtcNow : true;

        public T Get<T>(string key) => Read(key) is Entry entry ? JsonConvert.DeserializeObject<T>(entry.Contents) : default;

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var path = PathOf(key);
            var entry = new Entry { ExpiresUtc = DateTime.UtcNow.Add(expireIn), Contents = JsonConvert.SerializeObject(data) };
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(entry));
            }
        }
    }
}
