using Xamarin.Forms;

namespace DrareVia.CustomControls
{
    /// <summary>
    /// Navigation stack of the signed-out flow.
    /// </summary>
    public class SignInNavigationPage : NavigationPage
    {
        public SignInNavigationPage(Page root) : base(root)
        {
        }
    }
}
