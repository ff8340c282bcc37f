/*
 * Lists sell-out records in a RecyclerView and switches between pending and sent records with a
 * two-segment control. Selecting a segment sets DisplayedItemsStatus and shows the sync button
 * only for pending records. The adapter is built on the view model and redraws whenever status,
 * items or loading change. OnResume subscribes to property changes, colours the sync button from
 * SyncEnabled and reloads the items; OnPause unsubscribes.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Support.V7.Widget;
using System.ComponentModel;
using SellOutApp.Core.ViewModels;
using SellOutApp.Core.Model;
using SellOutApp.Core.ViewModels.Base;
using Acr.UserDialogs;
using Info.Hoang8f.Android.Segmented;
using Android.Content.PM;
using SellOutApp.Droid.Helpers;
using SellOutApp.Droid.Activities.Base;
using MvvmCross.ViewModels;
using SellOutApp.Core.Services.Theme;
using Android.Graphics;

namespace SellOutApp.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class SummaryActivity : BaseApplicationMvxActivity<SummaryViewModel>
    {
        protected override int LayoutId => Resource.Layout.SummaryActivity;

        private SelloutAdapter adapter;
        RadioButton segmentedButton1;
        Button synchroniseButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var segmentedControl = FindViewById<SegmentedGroup>(Resource.Id.statusSegmentedControl);
            this.segmentedButton1 = FindViewById<RadioButton>(Resource.Id.segmentedButton1);
            var segmentedButton2 = FindViewById<RadioButton>(Resource.Id.segmentedButton2);
            this.synchroniseButton = FindViewById<Button>(Resource.Id.synchroniseButton);
            segmentedControl.SetTintColor(Color.ParseColor("#d5d5d5"));
            segmentedButton1.SetTextColor(Color.Black);
            segmentedButton2.SetTextColor(Color.Black);
            // The first segment is checked before CheckedChange is subscribed, so this initial
            // check does not run the handler and DisplayedItemsStatus is left as the view model
            // set it.
            segmentedControl.Check(Resource.Id.segmentedButton1);
            segmentedControl.CheckedChange += StatusSegmentedControl_CheckedChange;

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.productsView);
            // The adapter gets the view model itself, so the handlers below only need to tell it
            // to redraw.
            this.adapter = new SelloutAdapter(this.ViewModel);
            recyclerView.SetAdapter(this.adapter);

            var layoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(layoutManager);

            this.SetButtonTextColorToThemeColor(Resource.Id.syncSummaryButton);

            // Installs a VM policy built with no checks enabled, replacing the policy the process
            // had before.
            Android.OS.StrictMode.VmPolicy.Builder buil = new Android.OS.StrictMode.VmPolicy.Builder();

            Android.OS.StrictMode.SetVmPolicy(buil.Build());
        }

        protected override async void OnResume()
        {
            base.OnResume();
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;

            // SyncEnabled may have changed while the handler was detached, so the colour is set
            // again on every resume.
            this.SetSynchronisationButtonColor(this.ViewModel.SyncEnabled);
            await this.ViewModel.RefreshListItems(false);
        }

        protected override void OnPause()
        {
            base.OnPause();
            this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Only the text colour changes: FontColor when enabled, DisabledFontColor otherwise. The
        /// button's Enabled state is not touched here.
        /// </summary>
        private void SetSynchronisationButtonColor(bool enabled)
        {
            Color color = enabled ? Color.ParseColor(ThemeWrapper.FontColor) : Color.ParseColor(ThemeWrapper.DisabledFontColor);
            synchroniseButton.SetTextColor(color);
        }

        private void StatusSegmentedControl_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // The first segment selects the records still to send and the other the sent ones.
            // The sync button is shown only on the list still to send.
            bool isSyncedOnCheck = e.CheckedId == segmentedButton1.Id;
            // For example, checking the second segment sets Sent and hides the sync button with
            // Gone, so it takes no space.
            this.ViewModel.DisplayedItemsStatus = isSyncedOnCheck ? SyncStatus.Pending : SyncStatus.Sent;
            this.synchroniseButton.Visibility = isSyncedOnCheck ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(this.ViewModel.DisplayedItemsStatus))
            {
                this.adapter.NotifyDataSetChanged();
            }
            if(e.PropertyName == nameof(this.ViewModel.DisplayedItems))
            {
                this.adapter.NotifyDataSetChanged();
            }
            if (e.PropertyName == nameof(this.ViewModel.IsLoading))
            {
                // The list is redrawn both when loading starts and when it ends, and the masked
                // dialog follows the flag.
                this.adapter.NotifyDataSetChanged();
                if (this.ViewModel.IsLoading)
                {
                    UserDialogs.Instance.ShowLoading(maskType: MaskType.Black);
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            if (e.PropertyName == nameof(this.ViewModel.SyncEnabled))
            {
                SetSynchronisationButtonColor(this.ViewModel.SyncEnabled);
            }
        }
    }
}
