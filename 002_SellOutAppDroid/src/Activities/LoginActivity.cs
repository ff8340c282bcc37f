/*
 * Login screen that colours its label from the theme, asks for permissions once the activity has
 * resumed, and shows the view model's IsLoading flag as a blocking loading overlay while in front;
 * the PropertyChanged subscription is added in OnResume and removed in OnPause.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Core.Helpers;
using Acr.UserDialogs;
using SellOutApp.Core.Services.Theme;

namespace SellOutApp.Droid.Activities
{
    [Activity(Theme = "@style/CustomAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class LoginActivity : BaseApplicationMvxActivity<LoginViewModel>
    {
        protected override int LayoutId => Resource.Layout.login;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            TextView tv = FindViewById<TextView>(Resource.Id.login_label);
            tv.SetTextColor(Color.ParseColor(ThemeWrapper.FontColor));
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Permissions are requested after resume has completed, and again on every return to this
        /// screen.
        /// </summary>
        protected override async void OnPostResume()
        {
            base.OnPostResume();
            await Utils.AskForPermissions();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Back sends the user to the home screen and leaves this activity unfinished.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);            
            StartActivity(intent);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoginViewModel.IsLoading))
            {
                if (ViewModel.IsLoading)
                {
                    // MaskType.Black dims the screen behind the spinner; the null title means no
                    // text is shown.
                    UserDialogs.Instance.ShowLoading(null, MaskType.Black);
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
        }
    }
}
