/*
 * Checks permission status through a task; requests it with a completion callback instead.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DrareVia.Services
{
    public interface IAppTrackingTransparencyPermission
    {
        Task<PermissionStatus> CheckStatusAsync();

        void RequestAsync(Action<PermissionStatus> completion);
    }
}
