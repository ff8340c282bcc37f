/*
 * Keeps one login form view model for the life of this locator. The first request for
 * LoginFormViewModel is built by the MvvmCross default locator and cached. Later requests reuse
 * that instance after handing the new parameter to its Prepare. Every other view model type goes
 * straight to the default loading.
 */
using System;
using MvvmCross.ViewModels;
using SellOutApp.Core.Services.Konnector.DTO;

namespace SellOutApp.Core.ViewModels.Locator
{
    public class WarrantyViewModelLocator : MvxDefaultViewModelLocator
    {
        LoginFormViewModel uniqueLoginFormViewModel;

        public override IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType,
                                                   TParameter param,
                                                   IMvxBundle parameterValues,
                                                   IMvxBundle savedState,
                                                   MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs navigationArgs)
        {
            if (viewModelType == typeof(LoginFormViewModel))
            {
                if (uniqueLoginFormViewModel == null)
                {
                    uniqueLoginFormViewModel = base.Load(viewModelType, param, parameterValues, savedState, navigationArgs) as LoginFormViewModel;
                }
                else
                {
                    // On reuse only Prepare runs. The parameter is cast with as, so a parameter of
                    // any other type reaches Prepare as null.
                    uniqueLoginFormViewModel.Prepare(param as AcquireDeviceTokenDTO);
                }
                return uniqueLoginFormViewModel as IMvxViewModel<TParameter>;
            }
            return base.Load(viewModelType, param, parameterValues, savedState, navigationArgs);
        }
    }
}
