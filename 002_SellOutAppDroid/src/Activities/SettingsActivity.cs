/*
 * Lists settings sections in a RecyclerView backed by the view model, and keeps a loading dialog
 * in step with the view model's IsLoading flag. The view model's change events are handled only
 * while the activity is resumed, and OnResume catches up on anything missed. A new intent for the
 * running instance finishes it and starts a fresh one with that intent.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using SellOutApp.Core.ViewModels;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Helpers;
using System.ComponentModel;
using static Android.App.Application;
using DividerItemDecoration = SellOutApp.Droid.Helpers.DividerItemDecoration;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// SingleTask: a launch that reaches this instance again finishes it and starts a new one,
    /// which shows the new request.
    /// </summary>
    [Activity(Theme = "@style/CustomAppTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseApplicationMvxActivity<SettingsViewModel>
    {
        private VerticalSpaceItemDecoration verticalSpaceDecoration;
        private DividerItemDecoration dividerDecoration;
        private SettingsAdapter adapter;
        protected override int LayoutId => Resource.Layout.settings;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.scan_history_recycler_view);
            // 32 is passed to the spacing decoration, and the divider decoration is added after
            // it.
            verticalSpaceDecoration = new VerticalSpaceItemDecoration(32);
            recyclerView.AddItemDecoration(verticalSpaceDecoration);

            // Context resolves to Application.Context through the static using, so the divider
            // gets the application context, not this activity.
            dividerDecoration = new DividerItemDecoration(Context);
            recyclerView.AddItemDecoration(dividerDecoration);
            // The adapter reads from the view model, so view model changes reach the list only
            // through the NotifyDataSetChanged calls below.
            adapter = new SettingsAdapter(ViewModel);
            recyclerView.SetAdapter(adapter);

            var layoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(layoutManager);
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            // MvvmCross loads no view model on a new intent: the new instance loads it from the intent.
            Finish();
            // Starting with the same intent hands its extras to the new instance.
            StartActivity(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The handler is detached while paused, so changes made then are missed; refreshing
            // the list and matching the dialog to IsLoading here brings the screen up to date.
            adapter.NotifyDataSetChanged();
            if (ViewModel.IsLoading)
            {
                UserDialogs.Instance.ShowLoading(null, MaskType.Clear);
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A change to IsLoading also refreshes the list, and any property name not matched
                // here is ignored.
                case nameof(BaseApplicationMvxViewModel.IsLoading):
                    adapter.NotifyDataSetChanged();
                    if (ViewModel.IsLoading)
                    {
                        UserDialogs.Instance.ShowLoading(null, MaskType.Clear);
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
                case nameof(SettingsViewModel.SectionViewModels):
                    adapter.NotifyDataSetChanged();
                    break;
            }
        }
    }
}
