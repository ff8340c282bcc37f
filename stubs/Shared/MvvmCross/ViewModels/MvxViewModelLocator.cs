// Stand-in for MvvmCross's view model locator (MvvmCross.ViewModels): builds a view model with
// constructor injection, then Prepare(), Prepare(parameter), and starts Initialize().
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState,
                           IMvxNavigateEventArgs navigationArgs);

        IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues,
                                                   IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState,
                                          IMvxNavigateEventArgs navigationArgs)
        {
            // This stub ignores parameterValues, savedState and navigationArgs. MvvmCross's
            // default locator also uses these bundles to run the view model's custom Init method
            // and to reload its saved state.
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            viewModel.Prepare();
            StartInitialize(viewModel);
            return viewModel;
        }

        public virtual IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues,
                                                                  IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            var viewModel = Mvx.IoCProvider.IoCConstruct(viewModelType) as IMvxViewModel<TParameter>
                ?? throw new InvalidOperationException($"{viewModelType.FullName} does not take a {typeof(TParameter).Name} parameter");
            viewModel.Prepare();
            viewModel.Prepare(param);
            StartInitialize(viewModel);
            return viewModel;
        }

        /// <summary>Starts Initialize() without waiting; a failure is reported, not thrown.</summary>
        protected static void StartInitialize(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = RunInitialize(viewModel);
        }

        static async Task RunInitialize(IMvxViewModel viewModel)
        {
            try
            {
                await viewModel.Initialize();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"MvvmCross: {viewModel.GetType().Name}.Initialize failed: {e}");
            }
        }
    }
}
