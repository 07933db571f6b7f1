using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrareVia.ViewModels;
using DrareVia.CustomControls;

namespace DrareVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocatePage : BasePage
    {
        public LocatePage()
        {
            // Named elements such as map and BottomSheet stay null until this call builds the
            // XAML.
            InitializeComponent();
        }
    }
}
