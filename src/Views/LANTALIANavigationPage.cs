namespace DrareVia.Views
{
    using Xamarin.Forms;

    /// <summary>
    /// Class LANTALIANavigationPage.
    /// Implements the <see cref="NavigationPage" />
    /// </summary>
    public class LANTALIANavigationPage : NavigationPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LANTALIANavigationPage" /> class.
        /// </summary>
        public LANTALIANavigationPage()
        {
        }
    }
}
