/*
 * Code-behind for a compiled XAML resource dictionary; the constructor loads the resources defined
 * in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrareVia.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanleRexTheme : ResourceDictionary
    {
        public LanleRexTheme()
        {
            InitializeComponent();
        }
    }
}
