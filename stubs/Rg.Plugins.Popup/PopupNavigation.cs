// Stands in for Rg.Plugins.Popup's PopupNavigation: the stack of popups the phone shows on top of the app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => this.stack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // Like a shown page, the popup resolves resources and bindings through the application.
                page.Parent = Application.Current;
                this.stack.Add(page);
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (this.stack.Count == 0)
                {
                    // Like an async method, the fault is carried by the task rather than thrown at the call.
                    return Task.FromException(new InvalidOperationException("There is no page in the popup stack"));
                }

                var page = this.stack[this.stack.Count - 1];
                this.stack.RemoveAt(this.stack.Count - 1);
                page.Parent = null;
                return Task.CompletedTask;
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (this.stack.Count > 0)
                {
                    await this.PopAsync(animate);
                }
            }
        }
    }
}
