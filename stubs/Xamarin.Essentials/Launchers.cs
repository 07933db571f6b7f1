// Stand-in for Xamarin.Essentials' Browser, Launcher, Share, PhoneDialer and Clipboard: the phone
// prints what it opened, shared, dialled or copied.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // launchMode is ignored here; Xamarin.Essentials uses it to choose between an in-app
            // browser and the system one.
            Console.WriteLine($"[browser] {new Uri(uri).OriginalString}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[open] {new Uri(uri).OriginalString}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine(string.IsNullOrEmpty(request.Title) ? $"[share] {request.Text}" : $"[share] {request.Title}: {request.Text}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine($"[dial] {number}");
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine($"[clipboard] {text}");
            return Task.CompletedTask;
        }
    }
}
