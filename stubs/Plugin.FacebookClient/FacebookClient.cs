// Stand-in for Plugin.FacebookClient: signs in as the account in the JSON file FACEBOOK_PROFILE
// names and hands its profile to OnUserData; without that file the sign-in is cancelled. As the
// real sign-in shows its own screen first, OnUserData is raised later on the caller's UI thread.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus
    {
        Canceled,
        Completed
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }
        public FacebookActionStatus Status { get; }
    }

    public class FacebookResponse<T>
    {
        public FacebookResponse(FBEventArgs<T> args)
        {
            Data = args.Data;
            Status = args.Status;
        }

        public T Data { get; }
        public FacebookActionStatus Status { get; }
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }
        string ActiveToken { get; }
        event EventHandler<FBEventArgs<string>> OnUserData;
        void Logout();
        Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions);
    }

    public static class CrossFacebookClient
    {
        public static IFacebookClient Current { get; } = new FacebookClient();
    }

    class FacebookClient : IFacebookClient
    {
        public bool IsLoggedIn => ActiveToken != null;
        public string ActiveToken { get; private set; }
        public event EventHandler<FBEventArgs<string>> OnUserData;

        public void Logout() => ActiveToken = null;

        /// <summary>
        /// The fields and permissions are ignored and the profile file's text is passed on whole,
        /// whereas the plugin asks Facebook for the listed permissions and returns only the listed
        /// fields.
        /// </summary>
        public Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions)
        {
            var done = new TaskCompletionSource<FacebookResponse<string>>();
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ =>
            {
                var profile = Environment.GetEnvironmentVariable("FACEBOOK_PROFILE");
                FBEventArgs<string> args;
                if (!string.IsNullOrWhiteSpace(profile) && File.Exists(profile))
                {
                    // A random value that only marks the session as signed in, not a token
                    // Facebook would accept.
                    ActiveToken = Guid.NewGuid().ToString("N");
                    args = new FBEventArgs<string>(File.ReadAllText(profile), FacebookActionStatus.Completed);
                }
                else
                {
                    args = new FBEventArgs<string>(null, FacebookActionStatus.Canceled);
                }
                Console.WriteLine($"[facebook] sign-in {args.Status}");
                OnUserData?.Invoke(this, args);
                done.SetResult(new FacebookResponse<string>(args));
            }, null);
            return done.Task;
        }
    }
}
