using System;
using DrareVia.Views.PopupPages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace DrareVia.Pages
{
    /// <summary>
    /// Base of the app's pages, with the shared alert popup.
    /// </summary>
    public class BasePage : ContentPage
    {
        /// <summary>
        /// Shows AlertPopupPage with these texts. The No button closes it; the accept button,
        /// shown only when acceptVisible, closes it and then runs acceptTapped, if any.
        /// </summary>
        protected async void ShopAlertPopUp(string header, string acceptText, string noText, string description, bool acceptVisible, EventHandler acceptTapped)
        {
            var popup = new AlertPopupPage
            {
                HeaderText = header,
                AcceptButtonText = acceptText,
                NoButtonText = noText,
                DescriptionText = description,
                AcceptButtonVisible = acceptVisible
            };
            popup.AcceptTapped += async (sender, e) =>
            {
                await Navigation.PopPopupAsync();
                acceptTapped?.Invoke(sender, e);
            };

            await Navigation.PushPopupAsync(popup);
        }
    }
}
