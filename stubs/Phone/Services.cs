// Stands in for the platform side of the app, which the shared code gets from DependencyService: the
// marketing SDK (Braze) with its content and coupon cards from the BRAZE_CARDS file, the screen brightness
// and the iOS tracking prompt answered with DEVICE_TRACKING. What each is asked is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DrareVia.Models;
using DrareVia.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Handset
{
    sealed class Braze : IAppboyPlatformDelegate
    {
        sealed class CardFile
        {
            public List<AppboyContentCard> ContentCards { get; set; } = new List<AppboyContentCard>();
            public List<AppboyCouponContentCard> CouponCards { get; set; } = new List<AppboyCouponContentCard>();
        }

        /// <summary>
        /// Every call that would reach the Braze SDK is only printed here and nothing is recorded
        /// or sent, whereas the SDK logs events, user changes and card clicks to its service.
        /// </summary>
        static void Say(string what) => Console.WriteLine("[braze] " + what);

        /// <summary>The cards the marketing service holds for this user, read afresh on each ask.</summary>
        static CardFile Cards()
        {
            var path = Environment.GetEnvironmentVariable("BRAZE_CARDS");
            if (string.IsNullOrWhiteSpace(path)) path = Path.Combine(AppContext.BaseDirectory, "cards.json");
            return JsonConvert.DeserializeObject<CardFile>(File.ReadAllText(path)) ?? new CardFile();
        }

        public void LogCustomEvent(string eventName) => Say("LogCustomEvent " + eventName);

        public void ChangeUser(string uid) => Say("ChangeUser " + uid);

        public void ShowSlideup(string message, int time)
        {
            Say($"ShowSlideup {time}");
            Console.WriteLine($"[banner] {message}");
        }

        public void ShowModalIam() => Say("ShowModalIam");

        public void ShowFullIam() => Say("ShowFullIam");

        public void SetUserDetails(string emailAddress, string firstName, string lastName) => Say($"SetUserDetails {emailAddress} {firstName} {lastName}");

        public List<AppboyContentCard> GetContentCards()
        {
            var cards = Cards().ContentCards;
            Say($"GetContentCards: {cards.Count}");
            return cards;
        }

        public Task<List<AppboyCouponContentCard>> GetCouponContentCards(bool invalidate)
        {
            var cards = Cards().CouponCards;
            Say($"GetCouponContentCards {invalidate}: {cards.Count}");
            return Task.FromResult(cards);
        }

        public void LogContentCardClicked(string cardId) => Say("LogContentCardClicked " + cardId);

        public void LogContentCardImpression(string id) => Say("LogContentCardImpression " + id);

        public void SetUserAppPrivacy(bool optedIn) => Say("SetUserAppPrivacy " + optedIn);
    }

    sealed class Brightness : IBrightnessService
    {
        float level = 0.5f, sampled = 0.5f;

        public void SampleBrightness()
        {
            sampled = level;
            Console.WriteLine($"[brightness] sampled {level:P0}");
        }

        public void SetBrightness(float factor)
        {
            level = Math.Clamp(factor, 0f, 1f);
            Console.WriteLine($"[brightness] set {level:P0}");
        }

        public void ResetBrightness()
        {
            level = sampled;
            Console.WriteLine($"[brightness] reset {level:P0}");
        }
    }

    sealed class Tracking : IAppTrackingTransparencyPermission
    {
        PermissionStatus status = PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(status);

        /// <summary>The prompt shows once; the person's answer (DEVICE_TRACKING) comes back later on the UI thread.</summary>
        public void RequestAsync(Action<PermissionStatus> completion)
        {
            // The answer is held only in this object for the run, so a new run prompts again,
            // whereas iOS shows the tracking prompt once per install and afterwards returns the
            // stored answer without asking.
            if (status == PermissionStatus.Unknown)
            {
                status = string.Equals(Environment.GetEnvironmentVariable("DEVICE_TRACKING")?.Trim(), "Granted", StringComparison.OrdinalIgnoreCase)
                    ? PermissionStatus.Granted : PermissionStatus.Denied;
                Console.WriteLine($"[tracking] Allow this app to track your activity? {(status == PermissionStatus.Granted ? "Allow" : "Ask App Not to Track")}");
            }
            Device.BeginInvokeOnMainThread(() => completion(status));
        }
    }
}
