/*
 * Declares MvvmCross navigation that opens a view model, optionally with a class-typed parameter,
 * or closes the current one.
 */
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace SellOutApp.Core.ViewModels.Interfaces
{
    public interface IBaseApplicationMvxViewModel 
    {
        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param)
            where TViewModel : IMvxViewModel<TParameter>
            where TParameter : class;

        Task Close();
    }
}
