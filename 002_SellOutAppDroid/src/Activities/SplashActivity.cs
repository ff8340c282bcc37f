/*
 * Launcher screen that shows a brand logo on a theme-coloured background; NoHistory keeps it out
 * of the back stack, so pressing back on the next screen does not return here.
 */
using System.Net.NetworkInformation;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Theme;
using AlertDialog = Android.App.AlertDialog;

namespace SellOutApp.Droid.Activities
{
    [Activity(MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme")]
    public class SplashActivity : MvxSplashScreenActivity
    {
        public SplashActivity()
            : base(Resource.Layout.splash)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ImageView appLogo = FindViewById<ImageView>(Resource.Id.splash_logo);
            // The drawable is found by name at runtime; for example, launch brand code "003" looks
            // up "logo_white_003".
            var drawable = ApplicationContext.GetDrawable(Resources.GetIdentifier("logo_white_" + SettingsWrapper.LaunchBrandCode, "drawable", PackageName));
            appLogo.SetImageDrawable(drawable);

            FrameLayout backgroudElement = FindViewById<FrameLayout>(Resource.Id.LinearLayoutBody);
            backgroudElement.SetBackgroundColor(Color.ParseColor(ThemeWrapper.BackgroundColorSplashAndroid));
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The fade animations apply to the transition away from the splash as it pauses.
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }
    }
}
