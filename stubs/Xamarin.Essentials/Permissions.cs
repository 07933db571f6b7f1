// Stand-in for Xamarin.Essentials.Permissions: the location permission starts as
// DEVICE_LOCATION_PERMISSION says (Unknown by default); a request while Unknown is answered
// Granted, and the answer holds for the phone's storage (DEVICE_DATA) for the rest of the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class LocationWhenInUse : BasePermission
        {
            // Like a phone, which keeps a grant with the installed app, not with the process.
            static readonly HashSet<string> granted = new HashSet<string>();

            internal static PermissionStatus Status =>
                granted.Contains(PhoneSettings.DataFolder) ? PermissionStatus.Granted :
                Enum.TryParse(PhoneSettings.Get("DEVICE_LOCATION_PERMISSION"), true, out PermissionStatus status) ? status : PermissionStatus.Unknown;

            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Status);

            public override Task<PermissionStatus> RequestAsync()
            {
                if (Status == PermissionStatus.Unknown)
                {
                    granted.Add(PhoneSettings.DataFolder);
                    Console.WriteLine("[permission] location while in use: Granted");
                }
                return Task.FromResult(Status);
            }
        }
    }
}
