// Stand-in for MvvmCross's MvxViewModel and MvxViewModel<TParameter> (MvvmCross.ViewModels):
// virtual lifecycle methods, all empty by default.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }

        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;

        /// <summary>
        /// This is a plain Task here, whereas MvvmCross exposes InitializeTask as an MvxNotifyTask.
        /// </summary>
        public Task InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }
}
