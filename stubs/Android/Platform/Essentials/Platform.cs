// Stand-in for Xamarin.Essentials' Android entry points (Xamarin.Essentials.Platform): Init,
// CurrentActivity and OnRequestPermissionsResult. Permission requests themselves are answered by the
// device through DeviceHooks.RequestPermission, so the result callback has nothing left to do.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static Application application;
        static Activity initActivity;

        /// <summary>The activity on top of the device (else the one given to Init).</summary>
        public static Activity CurrentActivity => ActivityHost.Current?.CurrentActivity ?? initActivity;

        public static void Init(Application app) => application = app;

        public static void Init(Activity activity, Bundle bundle)
        {
            initActivity = activity;
            application ??= activity.Application;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
