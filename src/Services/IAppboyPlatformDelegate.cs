/*
 * Per-platform bridge for user messaging: logging custom events and card clicks or impressions,
 * setting the user, their details and privacy opt-in, showing in-app messages, and reading content
 * cards.
 */
using System.Collections.Generic;
using DrareVia.Models;
using System.Threading.Tasks;

namespace DrareVia.Services
{
    public interface IAppboyPlatformDelegate
    {
        void LogCustomEvent(string eventName);

        void ChangeUser(string uid);

        void ShowSlideup(string message, int time);

        void ShowModalIam();

        void ShowFullIam();

        void SetUserDetails(string emailAddress, string firstName, string lastName);

        List<AppboyContentCard> GetContentCards();

        /// <summary>
        /// Unlike GetContentCards, coupon cards come back through a task, with invalidate passed
        /// in.
        /// </summary>
        Task<List<AppboyCouponContentCard>> GetCouponContentCards(bool invalidate);

        void LogContentCardClicked(string cardId);

        void LogContentCardImpression(string id);

        void SetUserAppPrivacy(bool optedIn);
    }
}
