/*
 * Builds the Android intents MvvmCross uses to open views, and changes only the intent for the
 * login screen so it opens with no transition animation and with Android's clear-task flag added.
 */
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using SellOutApp.Core.ViewModels;

namespace SellOutApp.Droid.Configuration.Presenters
{
    public class MvxAndroidAppPresenter : MvxAndroidViewPresenter
    {        
        public MvxAndroidAppPresenter(IEnumerable<Assembly> androidViewAssemblies)
            : base(androidViewAssemblies)
        {
        }

        protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);

            // Exact type comparison, so a subclass of LoginViewModel gets the base intent
            // unchanged.
            if (request.ViewModelType == typeof(LoginViewModel))
            {
                intent.AddFlags(ActivityFlags.NoAnimation);
                intent.AddFlags(ActivityFlags.ClearTask);
            }

            return intent;
        }
    }
}
