namespace DrareVia.ViewModels
{
    /// <summary>
    /// Binding context of the login choice page; the page binds nothing from it.
    /// </summary>
    public class LoginSelectionViewModel : BaseViewModel
    {
    }
}
