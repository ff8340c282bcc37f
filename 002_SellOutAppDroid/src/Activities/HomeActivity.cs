/*
 * Drives the home screen form: OnCreate finds the views, hides sections the view model marks
 * invisible, applies theme colours, fills three spinners through adapters and then asks for
 * permissions. OnResume copies view-model values into the fields and attaches the event handlers,
 * and OnPause detaches them, so the handlers run only while the screen is in front. Edits flow
 * both ways. Spinner selections, date prompts and seller-name typing write into HomeViewModel, and
 * its PropertyChanged updates the shop spinner, the warranty date and the seller name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Views.Adapters;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// SingleTop means an intent for this activity while it is already on top reaches the existing
    /// instance instead of creating a new one; orientation is locked to portrait.
    /// </summary>
    [Activity(Theme = "@style/CustomAppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class HomeActivity : BaseApplicationMvxActivity<HomeViewModel>, View.IOnTouchListener
    {
        TextView pendingOrdersText;
        EditText deviceNameValueTextView;
        Spinner posNameValueSpinner;
        TextView salesDateValueTextView;
        Spinner scanTypeValueSpinner;
        TextView warrantyDateValueTextView;
        Spinner clientNationalityValueSpinner;
        EditText sellerNameValueTextView;
        /// <summary>
        /// Typed as ArrayAdapter&lt;Shop&gt; but holds a ShopAdapter built over the view model;
        /// OnResume and a SelectedShop change call NotifyDataSetChanged on it so the spinner
        /// redraws.
        /// </summary>
        ArrayAdapter<Shop> spinnerAdapter;
        ArrayAdapter<string> spinnerAdapterClientNationality;
        ArrayAdapter<string> spinnerAdapterScanType;
        Button scanButton;

        protected override int LayoutId => Resource.Layout.home;

        /// <summary>
        /// Shared touch listener for the seller and device name fields: any touch turns on
        /// focusable-in-touch-mode for both, and returning false leaves the event unconsumed so the
        /// EditText still gets its normal touch handling.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            sellerNameValueTextView.FocusableInTouchMode = true;
            deviceNameValueTextView.FocusableInTouchMode = true;
            return false;
        }

        /// <summary>
        /// async void because Android calls it as a lifecycle override; the permission request is
        /// awaited only after every view, adapter and filter is set up.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            pendingOrdersText = FindViewById<TextView>(Resource.Id.home_pending_orders_quantity);
            salesDateValueTextView = FindViewById<TextView>(Resource.Id.sales_date_value);
            posNameValueSpinner = FindViewById<Spinner>(Resource.Id.pos_name_value_spinner);
            scanTypeValueSpinner = FindViewById<Spinner>(Resource.Id.scan_type_value);
            sellerNameValueTextView = FindViewById<EditText>(Resource.Id.seller_name_value);
            deviceNameValueTextView = FindViewById<EditText>(Resource.Id.device_name_value);
            clientNationalityValueSpinner = FindViewById<Spinner>(Resource.Id.client_nationality_value_spinner);

            // Each optional section is shown or removed (Gone takes no layout space) from
            // view-model flags read once here; nothing in this activity re-reads them later.
            FindViewById<LinearLayout>(Resource.Id.device_name_container).Visibility = ViewModel.IsDeviceNameVisible ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.scan_type_container).Visibility = ViewModel.IsScanTypeVisible ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.seller_name_container).Visibility = ViewModel.IsSellerNameVisible ? ViewStates.Visible : ViewStates.Gone;
            warrantyDateValueTextView = FindViewById<TextView>(Resource.Id.warranty_date_value);
            warrantyDateValueTextView.Visibility = ViewModel.IsWarrantyDateVisible ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.warranty_date_container).Visibility = ViewModel.IsWarrantyDateVisible ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.client_nationality_container).Visibility = ViewModel.IsClientNationalityVisible ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<Button>(Resource.Id.manual_warranty_check_button).Visibility = ViewModel.IsWarrantyCheckVisible ? ViewStates.Visible : ViewStates.Gone;
            scanButton = FindViewById<Button>(Resource.Id.scan_button);
            SetButtonTextColorToThemeColor(Resource.Id.CheckWarrantyCodeWithDctButton);
            SetButtonTextColorToThemeColor(Resource.Id.ReadServiceCodeButton);
            SetTextColorToThemeColor(Resource.Id.sales_date_value);
            SetTextColorToThemeColor(Resource.Id.warranty_date_value);
            SetTextColorToThemeColor(Resource.Id.pos_name_value_spinner);
            SetTextColorToThemeColor(Resource.Id.seller_name_value);
            SetTextColorToThemeColor(Resource.Id.device_name_value);
            SetTextColorToThemeColor(Resource.Id.client_nationality_value_spinner);
            SetTextColorToThemeColor(Resource.Id.scan_type_value);
            SetButtonTextColorToThemeColor(Resource.Id.scan_button);
            SetupPosSpinner();
            SetupClientNationalitySpinner();
            SetupScanTypeSpinner();
            // InputFilterAllCaps upper-cases the seller name as it is typed, so the text the
            // TextChanged handler pushes to ViewModel.SellerName is already in capitals.
            sellerNameValueTextView.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            await Utils.AskForPermissions();
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause one for one; without those removals
        /// each resume would add another copy of every handler.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // Fields are refreshed from the view model on every resume, so each return to the
            // screen shows the current view-model values.
            sellerNameValueTextView.Text = ViewModel.SellerName;
            deviceNameValueTextView.Text = ViewModel.DeviceName;
            salesDateValueTextView.Text = ViewModel.SalesDateString;

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            spinnerAdapter.NotifyDataSetChanged();
            posNameValueSpinner.ItemSelected += PosNameValueSpinner_ItemSelected;
            scanTypeValueSpinner.ItemSelected += ScanTypeValueSpinner_ItemSelected;
            clientNationalityValueSpinner.ItemSelected += ClientNationalityValueSpinner_ItemSelected;

            // AdjustPan pans the window to keep the focused field visible when the keyboard opens,
            // instead of resizing the layout.
            Window.SetSoftInputMode(SoftInput.AdjustPan);

            // Done on both name fields gives the keyboard a finish action rather than a move to
            // the next field.
            sellerNameValueTextView.ImeOptions = ImeAction.Done;
            deviceNameValueTextView.ImeOptions = ImeAction.Done;

            salesDateValueTextView.Click += SalesDateValueTextView_Click;

            if (warrantyDateValueTextView != null)
            {
                warrantyDateValueTextView.Text = ViewModel.WarrantyDateString;
                warrantyDateValueTextView.Click += WarrantyDateValueTextView_Click;
            }
            sellerNameValueTextView.SetOnTouchListener(this);
            // The touch listeners are set again on each resume (a set replaces the previous one);
            // the TextChanged handler is removed in OnPause like the other handlers.
            sellerNameValueTextView.TextChanged += SellerNameValueTextView_TextChanged;
            deviceNameValueTextView.SetOnTouchListener(this);

            // Awaited last, after all handlers are in place; the count is read again from the view
            // model on every resume.
            await SetupPendingOrdersBadge();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            posNameValueSpinner.ItemSelected -= PosNameValueSpinner_ItemSelected;
            scanTypeValueSpinner.ItemSelected -= ScanTypeValueSpinner_ItemSelected;
            clientNationalityValueSpinner.ItemSelected -= ClientNationalityValueSpinner_ItemSelected;
            salesDateValueTextView.Click -= SalesDateValueTextView_Click;
            sellerNameValueTextView.TextChanged -= SellerNameValueTextView_TextChanged;
            if (warrantyDateValueTextView != null)
            {
                warrantyDateValueTextView.Click -= WarrantyDateValueTextView_Click;
            }
        }

        void SetupPosSpinner()
        {
            spinnerAdapter = new ShopAdapter(this, Resource.Layout.spinner_item, ViewModel);
            spinnerAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            posNameValueSpinner.Adapter = spinnerAdapter;
        }

        void SetupClientNationalitySpinner()
        {
            spinnerAdapterClientNationality = new EnumAdapter<MetadataHelper.ClientNationality>(this, Resource.Layout.spinner_item_small, ViewModel);
            spinnerAdapterClientNationality.SetDropDownViewResource(Resource.Layout.spinner_item_small);
            clientNationalityValueSpinner.Adapter = spinnerAdapterClientNationality;
        }

        /// <summary>
        /// The badge shows only a positive count: 3 sets the text "3" and Visible, while 0 sets "0"
        /// but Gone, so no badge appears.
        /// </summary>
        async Task SetupPendingOrdersBadge()
        {
            int pendingOrdersQuantity = await ViewModel.GetPendingOrdersQuantity();
            pendingOrdersText.Text = pendingOrdersQuantity.ToString();
            pendingOrdersText.Visibility = pendingOrdersQuantity > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        void SetupScanTypeSpinner()
        {
            spinnerAdapterScanType = new ScanTypeAdapter(this, Resource.Layout.spinner_item_small, ViewModel);
            spinnerAdapterScanType.SetDropDownViewResource(Resource.Layout.spinner_item_small);
            scanTypeValueSpinner.Adapter = spinnerAdapterScanType;
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(HomeViewModel.SelectedShop):
                    spinnerAdapter.NotifyDataSetChanged();
                    break;
                case nameof(HomeViewModel.WarrantyDateString):
                    warrantyDateValueTextView.Text = ViewModel.WarrantyDateString;
                    break;
                case nameof(HomeViewModel.SellerName):
                    // Compare first: setting Text raises TextChanged, which writes SellerName back
                    // to the view model; skipping equal text ends that round trip and avoids
                    // resetting the cursor while the user types.
                    if (sellerNameValueTextView.Text != ViewModel.SellerName)
                    {
                        sellerNameValueTextView.Text = ViewModel.SellerName;
                    }
                    break;
                default: break;
            }
        }

        void SalesDateValueTextView_Click(object sender, EventArgs e)
        {
            // The picker is limited to the view model's sellout range and opens on the current
            // SalesDate; the chosen date is stored first and the label then reads SalesDateString,
            // so the display format comes from the view model.
            UserDialogs.Instance.DatePrompt(new DatePromptConfig
            {
                MaximumDate = ViewModel.MaxSelloutDateTime,
                MinimumDate = ViewModel.MinSelloutDateTime,
                SelectedDate = ViewModel.SalesDate,
                OnAction = (result) =>
                {
                    ViewModel.SalesDate = result.SelectedDate;
                    salesDateValueTextView.Text = ViewModel.SalesDateString;
                },
                IsCancellable = true
            });
        }

        void WarrantyDateValueTextView_Click(object sender, EventArgs e)
        {
            // Same pattern as the sales date, using the warranty range and WarrantyDate.
            UserDialogs.Instance.DatePrompt(new DatePromptConfig
            {
                MaximumDate = ViewModel.MaxWarrantyDateTime,
                MinimumDate = ViewModel.MinWarrantyDateTime,
                SelectedDate = ViewModel.WarrantyDate,
                OnAction = (result) =>
                {
                    ViewModel.WarrantyDate = result.SelectedDate;
                    warrantyDateValueTextView.Text = ViewModel.WarrantyDateString;
                },
                IsCancellable = true
            });
        }

        void PosNameValueSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            // ElementAtOrDefault returns null for a position outside BrandShops, so such a
            // selection leaves SelectedShop unchanged.
            var selectedShop = ViewModel.BrandShops.ElementAtOrDefault(e.Position);
            if (selectedShop != null)
            {
                ViewModel.SelectedShop = selectedShop;
            }
        }

        void ScanTypeValueSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var selectedScanType = ViewModel.ScanTypes.ElementAtOrDefault(e.Position);
            if (selectedScanType != null)
            {
                // Only an exact match with the translated return label sets IsSellOutReturn to
                // true; any other scan type sets it to false.
                bool sellInSelected = selectedScanType.Equals(Utils.Translate("Home.TypeReturn"));
                ViewModel.IsSellOutReturn = sellInSelected;

                // Only for the Omega brand does the scan button label follow the choice: the
                // deactivate-warranty label for a return, the normal scan label otherwise.
                if (SettingsWrapper.Brand == SellOutApp.Core.Services.Brand.Omega)
                {
                    scanButton.Text = sellInSelected ? Utils.Translate("Home.DeactivateWarranty") : Utils.Translate("Home.ScanButton");
                }
            }
        }

        void ClientNationalityValueSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner position indexes the values from MetadataHelper.GetAllValues, so the
            // adapter's item order has to match that list.
            var selectedClientNationality = MetadataHelper.GetAllValues<MetadataHelper.ClientNationality>().ElementAtOrDefault(e.Position);
            if (selectedClientNationality != null)
            {
                ViewModel.ClientNationality = selectedClientNationality;
            }
        }

        void SellerNameValueTextView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text is not written, so clearing the field leaves the previous SellerName in
            // the view model.
            if (!string.IsNullOrEmpty(sellerNameValueTextView.Text))
            {
                ViewModel.SellerName = sellerNameValueTextView.Text;
            }
        }

        /// <summary>
        /// Back launches the home screen instead of calling base, so this activity is not finished:
        /// the app goes to the background and this screen is kept.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            StartActivity(intent);
        }
    }
}
