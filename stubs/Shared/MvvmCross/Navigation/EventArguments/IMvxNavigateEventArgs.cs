// Stand-in for MvvmCross's navigation event arguments (MvvmCross.Navigation.EventArguments); the
// locator receives them, the navigation service passes null.
namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
        bool Cancel { get; set; }
    }
}
