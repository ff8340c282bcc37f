/*
 * Sets up every MvvmCross activity in the app: it makes sure the Android setup is initialized,
 * inflates the layout the subclass names, and applies brand theming. Theming uses a text color
 * parsed from the theme, a font loaded from assets by the launch brand code, and a logo drawable
 * looked up by name. Subclasses supply LayoutId and call the protected helpers after OnCreate to
 * style their own views. Permission results are passed to Xamarin.Essentials before the base
 * handler runs.
 */
using Acr.UserDialogs;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.ViewModels;
using SellOutApp.Core.ViewModels.Base;

using Xamarin.Essentials;

using Platform = Xamarin.Essentials.Platform;

namespace SellOutApp.Droid.Activities.Base
{
    public abstract class BaseApplicationMvxActivity<TViewModel> : MvxActivity<TViewModel> where TViewModel : BaseApplicationMvxViewModel
    {
        protected abstract int LayoutId { get; }

        TextView TvVersion { get; set; }

        protected ImageView ImageLogo { get; private set; }

        protected Color ThemeTextColor => Color.ParseColor(ThemeWrapper.FontColor);

        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate so MvvmCross is ready when the base activity creates and
            // binds the view model.
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            setup.EnsureInitialized();

            base.OnCreate(bundle);

            SetContentView(LayoutId);

            // The version label is added only when the layout has a container and the label does
            // not exist yet, so it is added at most once per instance.
            var container = _view.FindViewById<ViewGroup>(Resource.Id.container);

            if (container != null && TvVersion == null)
            {
                var version = string.Empty;
                // Outside dev builds the label is still added, but its text is empty.
                if (SettingsWrapper.IsDev)
                    version = SettingsWrapper.Version;

                TvVersion = new TextView(this)
                {
                    Rotation = -90,
                    Text = version,
                    Id = 5,
                    LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                    Gravity = GravityFlags.Bottom,
                    Typeface = Typeface.CreateFromAsset(Application.Context.Assets, $"fonts/{SettingsWrapper.LaunchBrandCode}.ttf")
                };
                // Together with the -90 rotation, this moves the label sideways from its default
                // spot.
                TvVersion.SetX(-500);
                TvVersion.SetTextColor(ThemeTextColor);
                container.AddView(TvVersion);
            }

            ImageLogo = FindViewById<ImageView>(Resource.Id.img_logo);

            //Use login logo if this is the login view
            var logoId = ViewModel is LoginViewModel ? "login_logo" : "header";
            // The drawable name joins the prefix and brand code; for brand code "abc" the lookup
            // is "login_logo_abc" or "header_abc".
            var logo = ContextCompat.GetDrawable(this, Resources.GetIdentifier($"{logoId}_{SettingsWrapper.LaunchBrandCode}", "drawable", PackageName));

            // ImageLogo is null when the layout has no img_logo view, and then no logo is set.
            ImageLogo?.SetImageDrawable(logo);
        }

        protected void SetTextColorToThemeColor(int resourceId) 
        {
            var textView = FindViewById<TextView>(resourceId);
            textView?.SetTextColor(ThemeTextColor);
            textView?.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, $"fonts/{SettingsWrapper.LaunchBrandCode}.ttf"), TypefaceStyle.Normal);
        }

        protected void SetButtonTextColorToThemeColor(int resourceId) => (FindViewById<Button>(resourceId) as TextView)?.SetTextColor(ThemeTextColor);

        protected void SetViewTextColorToThemeColor(TextView view)
        {
            if (view is null)
                return;

            view.SetTextColor(ThemeTextColor);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Xamarin.Essentials needs this forwarded result to finish its own pending permission
            // requests.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
