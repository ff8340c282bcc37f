/*
 * Starts the Android app on MvvmCross with Setup and Core.App, initializes Xamarin.Essentials,
 * then configures an OCR engine and registers it as a singleton. Because OnCreate is async void,
 * the registration completes after OnCreate returns, so ITesseractApi isn't resolvable until then.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Runtime;
using Android.Support.V4.Content;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using SellOutApp.Core.ViewModels;
using Tesseract;
using Tesseract.Droid;
using ITesseractApi = Tesseract.ITesseractApi;

namespace SellOutApp.Droid
{
    [global::Android.App.Application(Debuggable = false)]
    public class MainApplication : MvxAndroidApplication<Setup, Core.App>
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public async override void OnCreate()
        {
            base.OnCreate();
            Xamarin.Essentials.Platform.Init(this);

            // Awaiting keeps registration after initialization has finished.
            await RegisterTesseract();
        }

        async Task RegisterTesseract()
        {
            var api = new TesseractApi(this, AssetsDeployment.OncePerInitialization);
            await api.Init("OMEGA", OcrEngineMode.TesseractOnly);
            // Limits recognition to digits and uppercase letters.
            api.SetWhitelist("0123456789QWERTYUIOPASDFGHJKLZXCVBNM");
            api.SetPageSegmentationMode(PageSegmentationMode.Auto);
            // Registered only after Init completes, so resolvers always get an initialized
            // instance.
            Mvx.IoCProvider.RegisterSingleton<ITesseractApi>(api);
        }

    }
}
