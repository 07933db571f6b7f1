using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Handset;
using LoyaltyApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrareVia.Tests
{
    /// <summary>
    /// One person's phone for a test: the loyalty service stand-in started once for all tests, then a phone
    /// on empty storage with the given settings, driven by the phone's own commands.
    /// </summary>
    public sealed class Session : IDisposable
    {
        static readonly string[] Settings = { "DEVICE_PLATFORM", "DEVICE_LOCATION", "DEVICE_LOCATION_PERMISSION", "DEVICE_TRACKING", "BRAZE_CARDS", "FACEBOOK_PROFILE" };
        static readonly Lazy<string> Service = new Lazy<string>(() =>
        {
            var service = LoyaltyService.Create("http://127.0.0.1:0");
            service.StartAsync().GetAwaiter().GetResult();
            return service.Urls.First();
        });

        public readonly Phone Phone = new Phone();

        /// <summary>What the phone printed and showed after the last command.</summary>
        public string Output { get; private set; }

        public Session(params string[] settings)
        {
            Environment.SetEnvironmentVariable("DORREVIO_API", Service.Value);
            Environment.SetEnvironmentVariable("DEVICE_DATA", Directory.CreateTempSubdirectory("phone").FullName);
            foreach (var name in Settings)
                Environment.SetEnvironmentVariable(name, null);
            foreach (var setting in settings)
            {
                var pair = setting.Split('=', 2);
                Environment.SetEnvironmentVariable(pair[0], pair[1]);
            }
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-AU");
            Output = Phone.Start();
        }

        /// <summary>Runs the commands one after another; returns the output of the last.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
                Output = Phone.Run(command);
            return Output;
        }

        /// <summary>Signs in from the tour with email and password, through to the tabs.</summary>
        public string SignIn(string email, string password = "password") =>
            Run("tap Skip", "tap Sign in with email", "type 1 " + email, "type 2 " + password, "tap Login", "wait 2.5");

        /// <summary>The number the screen gives the element shown right after it.</summary>
        public string Number(string shown) => Regex.Match(Output, @"\[(\d+)\] " + Regex.Escape(shown)).Groups[1].Value;

        /// <summary>The code the loyalty service printed as e-mailed in the last output.</summary>
        public string MailedCode() => Regex.Match(Output, @"\[mail\].*?(\d{4,})").Groups[1].Value;

        public void Dispose() => Phone.Dispose();
    }
}
