/*
 * Wires the Android startup of the shared Core.App into MvvmCross. RegisterPresenter creates the
 * view presenter and registers the platform services in the IoC container, and
 * InitializeLastChance then starts App Center. RegisterAppCenter resolves IDeviceIdService, so it
 * relies on the registration made in RegisterPresenter. The file also defines a LinkerPreserve
 * class tied to an Akavache type, and the PreserveAttribute that marks it.
 */
using System;
using System.IO.Abstractions;
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using SellOutApp.Core;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Interfaces.Barcode;
using SellOutApp.Droid.Configuration.Presenters;
using SellOutApp.Droid.Services;
using SellOutApp.Droid.Services.Barcode;
using Xamarin.Essentials;
using Environment = SellOutApp.Core.Helpers.Environment;

namespace SellOutApp.Droid
{
    public class Setup : MvxAndroidSetup<Core.App>
    {
        protected override MvvmCross.ViewModels.IMvxApplication CreateApp()
        {
            return new Core.App();
        }

        /// <summary>
        /// Taken from http://stackoverflow.com/questions/29144399/mvvmcross-nested-controls
        /// </summary>
        protected override void RegisterPresenter()
        {
            base.RegisterPresenter();

            var presenter = new MvxAndroidAppPresenter(AndroidViewAssemblies);
            Mvx.IoCProvider.RegisterType<IFileSystem, FileSystem>();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.IoCProvider.RegisterType<IBarcodeScannerInitialiserService, AndroidBarcodeScannerInitialiserService>();
            Mvx.IoCProvider.RegisterType<IDeviceIdService, DeviceIdService>();
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
            Mvx.IoCProvider.RegisterType<IAlertService, AlertService>();
            // The lambda is evaluated each time a dialog needs an activity, so dialogs attach to
            // whichever activity is on top at that moment rather than to one captured at setup.
            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            Mvx.IoCProvider.RegisterType<ILocalFileService, AndroidLocalFileService>();
            LocaleService.Initialize();
        }

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            RegisterAppCenter();
        }

        private void RegisterAppCenter()
        {
            try
            {
                // The key is chosen by platform, then by environment (Dev when IsDev or IsQual is
                // set, otherwise Prod), then by brand; a Qual build on Android reads
                // Secrets[Android][Dev][brand]. If any exception is thrown here, SetUserId is
                // skipped and the exception is discarded so startup carries on.
                AppCenter.Start(AppCenterSecrets.Secrets[DeviceInfo.Platform][SettingsWrapper.IsDev || SettingsWrapper.IsQual ? Environment.Dev : Environment.Prod][SettingsWrapper.Brand], typeof(Analytics), typeof(Crashes));
                AppCenter.SetUserId(Mvx.IoCProvider.Resolve<IDeviceIdService>().DeviceId);
            }
            catch (Exception)
            {
                
            }
        }
    }

	[Preserve]
	public static class LinkerPreserve
	{

		static LinkerPreserve()
		{

			// Runs only when the class is first touched, and then throws with the full name of the
			// Akavache SQLite cache type as its message; the typeof reference ties that type to
			// this class.
			throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
		}

	}

	/// <summary>
	/// Because this class sits in SellOutApp.Droid, the [Preserve] on LinkerPreserve resolves to it
	/// and not to the RefitInternalGenerated attribute of the same name.
	/// </summary>
	public class PreserveAttribute : Attribute
	{
	}
}
