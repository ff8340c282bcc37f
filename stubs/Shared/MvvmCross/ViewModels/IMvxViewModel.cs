// Stand-in for MvvmCross's view model interfaces (MvvmCross.ViewModels): lifecycle the views and
// the navigation service call.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);

        void Prepare();
        Task Initialize();

        /// <summary>The running Initialize() started by the locator (exceptions are reported, not thrown).</summary>
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }
}
