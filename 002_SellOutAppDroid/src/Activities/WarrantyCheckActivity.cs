/*
 * Warranty details screen that reacts to WarrantyCheckViewModel changes while it is in front: a
 * brand code swaps the logo, image bytes become the watch picture, and IsLoading shows or hides
 * the loading overlay. OnCreate wires the event list once to the GenericEvents of the view model's
 * WarrantyInfo. The PropertyChanged subscription lives between OnResume and OnPause.
 */
using System.ComponentModel;
using System.IO;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Views.Adapters;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SellOutApp.Core.Helpers;

namespace SellOutApp.Droid.Activities
{
    [Activity(Theme = "@style/CustomAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class WarrantyCheckActivity : BaseApplicationMvxActivity<WarrantyCheckViewModel>
    {
        ImageView brandLogo, watchImage;
        RecyclerView eventsList;

        protected override int LayoutId => Resource.Layout.warranty_check;

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.BrandCode):
                    // The logo drawable is found by name at runtime, for example brand code "003"
                    // looks up "brand_image_003". A code with no matching drawable gives an
                    // identifier of 0, which has no drawable: the logo stays as it is.
                    var logoId = Resources.GetIdentifier("brand_image_" + ViewModel.BrandCode, "drawable", PackageName);
                    if (logoId != 0)
                    {
                        brandLogo.SetImageDrawable(ApplicationContext.GetDrawable(logoId));
                    }
                    break;
                case nameof(ViewModel.ImageBytes):
                    // The bytes are decoded into a drawable through a MemoryStream; "watchimage"
                    // is only the source name passed to CreateFromStream.
                    var stream = new MemoryStream(ViewModel.ImageBytes);
                    watchImage.SetImageDrawable(Drawable.CreateFromStream(stream, "watchimage"));
                    break;
                case nameof(ViewModel.IsLoading):
                    if (ViewModel.IsLoading)
                    {
                        UserDialogs.Instance.ShowLoading();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }

                    break;
                default: break;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            brandLogo = FindViewById<ImageView>(Resource.Id.brand_image);
            watchImage = FindViewById<ImageView>(Resource.Id.watch_image);
            eventsList = FindViewById<RecyclerView>(Resource.Id.events_list);
            eventsList.SetLayoutManager(new LinearLayoutManager(this));
            // WarrantyInfo has to be set before this activity is created, since its GenericEvents
            // list is read here to build the adapter.
            eventsList.SetAdapter(new WarrantyEventAdapter(ViewModel.WarrantyInfo.GenericEvents));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Property changes raised while the activity is paused are not seen, because the
            // handler is attached only here.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }
    }
}
