/*
 * Shows the reference or EAN, serial number and card ID of a watch so the user can check and edit
 * them before confirming. Edits are debounced: TextChanged stores the text and restarts a one-shot
 * two-second timer, and only when that timer elapses is the value written to the view model. The
 * view model answers through PropertyChanged, which shows or hides error labels, recolours the
 * confirm button, toggles the card ID row, reloads the watch image and drives a loading dialog.
 * These listeners are attached in OnResume and detached in OnPause, so they act only while the
 * activity is in the foreground.
 */
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// Portrait, with SingleTask so repeated launches do not stack new instances: a launch that
    /// reaches this instance again finishes it and starts a new one, which shows the new request.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class ConfirmActivity : BaseApplicationMvxActivity<ConfirmViewModel>, View.IOnTouchListener
    {
        #region fields
        private Button confirmButton;
        private EditText referenceEditText;
        private TextView referenceTextError;
        private EditText serialNumberEditText;
        private TextView serialNumberTextError;
        private LinearLayout cardIdLayout;
        private EditText cardIdEditText;
        private TextView cardIdTextError;
        private ImageView watchImageView;

        /// <summary>
        /// AutoReset false makes each timer fire once per Start. A keystroke restarts it, so the
        /// view model gets a field's value only after 2 s with no typing in that field.
        /// </summary>
        private readonly System.Timers.Timer referenceTimer = new System.Timers.Timer(validationDelay) { AutoReset = false };
        private readonly System.Timers.Timer serialTimer = new System.Timers.Timer(validationDelay) { AutoReset = false };
        private readonly System.Timers.Timer cardIdTimer = new System.Timers.Timer(validationDelay) { AutoReset = false };

        /// <summary>
        /// Each holds the latest text of its field and is read by the matching timer's Elapsed
        /// handler. Only the last value typed before the pause reaches the view model.
        /// </summary>
        private string tempReference;
        private string tempSerial;
        private string tempCardId;

        // Timer interval in miliseconds.
        private const int validationDelay = 2000;
        #endregion

        #region contructor
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            watchImageView = FindViewById<ImageView>(Resource.Id.imageViewWatch);

            confirmButton = FindViewById<Button>(Resource.Id.confim_button_confirm);

            // A return flow relabels the confirm button. Otherwise the text from the layout stays.
            if (ViewModel.IsReturn)
            {
                confirmButton.Text = Utils.Translate("Confirm.ConfirmReturn");
            }


            // Button and error label text colours are taken from the theme before the fields are
            // set up.
            SetButtonTextColorToThemeColor(Resource.Id.confim_button_confirm);
            SetButtonTextColorToThemeColor(Resource.Id.confirm_button_report_watch_problem);

            SetTextColorToThemeColor(Resource.Id.confirm_label_error_reference);
            SetTextColorToThemeColor(Resource.Id.confirm_label_error_serialnumber);
            SetTextColorToThemeColor(Resource.Id.confirm_label_error_cardid);


            referenceEditText = FindViewById<EditText>(Resource.Id.confirm_textfield_reference);
            // ImeAction.Done gives the keyboard a Done key, which EditText_EditorAction handles by
            // hiding the keyboard.
            referenceEditText.ImeOptions = ImeAction.Done;
            referenceEditText.SetOnTouchListener(this);
            // Whether the field can be edited is read from the view model once, at creation.
            referenceEditText.Enabled = ViewModel.IsReferenceFieldEnabled;
            // The caps filter is appended to the filters already set on the field, so those still
            // apply, and typed letters are turned to upper case.
            var referenceFilters = referenceEditText.GetFilters().ToList();
            referenceFilters.Add(new InputFilterAllCaps());
            referenceEditText.SetFilters(referenceFilters.ToArray());

            referenceTextError = FindViewById<TextView>(Resource.Id.confirm_label_error_reference);

            serialNumberEditText = FindViewById<EditText>(Resource.Id.confirm_textfield_serialnumber);
            serialNumberEditText.ImeOptions = ImeAction.Done;
            serialNumberEditText.SetOnTouchListener(this);
            serialNumberEditText.Enabled = ViewModel.IsSerialFieldEnabled;
            var serialFilters = serialNumberEditText.GetFilters().ToList();
            serialFilters.Add(new InputFilterAllCaps());
            serialNumberEditText.SetFilters(serialFilters.ToArray());

            serialNumberTextError = FindViewById<TextView>(Resource.Id.confirm_label_error_serialnumber);

            cardIdLayout = FindViewById<LinearLayout>(Resource.Id.relativeLayout_cardId);
            cardIdEditText = FindViewById<EditText>(Resource.Id.edittext_cardId);
            cardIdEditText.ImeOptions = ImeAction.Done;
            cardIdEditText.SetOnTouchListener(this);
            // The card ID field does not filter input; it only asks the keyboard for capital
            // letters. This assignment replaces the field's whole input type.
            cardIdEditText.InputType = InputTypes.TextFlagCapCharacters;
            cardIdTextError = FindViewById<TextView>(Resource.Id.confirm_label_error_cardid);

            // These fields are filled before the TextChanged handlers are attached in OnResume. So
            // the initial values start no timer and write nothing back to the view model.
            referenceEditText.Text = ViewModel.ReferenceOrEan;
            serialNumberEditText.Text = ViewModel.Serial;
            cardIdEditText.Text = ViewModel.CardId;

            // Runs once the field has been idle for validationDelay and copies the buffered text
            // into the view model.
            referenceTimer.Elapsed += (s, e) =>
            {
                ViewModel.ReferenceOrEan = tempReference;
            };

            serialTimer.Elapsed += (s, e) =>
            {
                ViewModel.Serial = tempSerial;
            };

            cardIdTimer.Elapsed += (s, e) =>
            {
                ViewModel.CardId = tempCardId;
            };
        }

        /// <summary>
        /// Any touch on one of the three fields makes all three focusable by touch. Returning false
        /// leaves the touch to the field's normal handling, so the field still takes focus.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            referenceEditText.FocusableInTouchMode = true;
            serialNumberEditText.FocusableInTouchMode = true;
            cardIdEditText.FocusableInTouchMode = true;
            return false;
        }
        #endregion

        protected override int LayoutId => Resource.Layout.activity_confirm;

        #region overrides
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // MvvmCross loads no view model on a new intent: the new instance loads it from the intent.
            Finish();
            // The same intent is passed on, so the new instance receives the request that arrived
            // here.
            StartActivity(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Every listener added here is removed in OnPause. This pairing keeps exactly one
            // subscription across pause and resume cycles.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            referenceEditText.EditorAction += EditText_EditorAction;
            referenceEditText.TextChanged += ReferenceEditText_TextChanged;
            serialNumberEditText.EditorAction += EditText_EditorAction;
            serialNumberEditText.TextChanged += SerialNumberEditText_TextChanged;
            cardIdEditText.EditorAction += EditText_EditorAction;
            cardIdEditText.TextChanged += CardIdEditText_TextChanged;

            // Raising these two properties now runs them through the handler just attached. That
            // brings the loading dialog and confirm button colour in line with the current state
            // after a resume.
            ViewModel.RaisePropertyChanged(nameof(ViewModel.IsLoading));
            ViewModel.RaisePropertyChanged(nameof(ViewModel.IsModelValid));
            // Card ID visibility and its enabled state are refreshed on every resume, not only
            // when the view model announces a change.
            cardIdLayout.Visibility = ViewModel.IsCardIdVisible ? ViewStates.Visible : ViewStates.Gone;
            cardIdEditText.Enabled = ViewModel.IsCardIdFieldEnabled;
            SetupWatchImage();
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            referenceEditText.EditorAction -= EditText_EditorAction;
            referenceEditText.TextChanged -= ReferenceEditText_TextChanged;
            serialNumberEditText.EditorAction -= EditText_EditorAction;
            serialNumberEditText.TextChanged -= SerialNumberEditText_TextChanged;
            cardIdEditText.EditorAction -= EditText_EditorAction;
            cardIdEditText.TextChanged -= CardIdEditText_TextChanged;
        }
        #endregion

        #region private methods
        private void HideKeyboard()
        {
            var inputManager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            // Uses the window token of the focused view. NotAlways leaves a keyboard that was
            // forced open.
            inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
        }

        #region event handling
        private void EditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other IME actions are ignored.
            if (e.ActionId == ImeAction.Done)
            {
                HideKeyboard();
            }
        }

        private void ReferenceEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Example: typing A, B and C within 2 s restarts the timer each time, and 2 s after C
            // the view model receives ABC once.
            tempReference = e.Text.ToString();
            // Stopping before Start restarts the full interval. Calling Start alone on a running
            // timer would not reset its countdown.
            if (referenceTimer.Enabled)
            {
                referenceTimer.Stop();
            }
            referenceTimer.Start();
        }

        /// <summary>
        /// Same debounce as the reference field, applied to the serial number.
        /// </summary>
        private void SerialNumberEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            tempSerial = e.Text.ToString();
            if (serialTimer.Enabled)
            {
                serialTimer.Stop();
            }
            serialTimer.Start();
        }

        /// <summary>
        /// Same debounce as the reference field, applied to the card ID.
        /// </summary>
        private void CardIdEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            tempCardId = e.Text.ToString();
            if (cardIdTimer.Enabled)
            {
                cardIdTimer.Stop();
            }
            cardIdTimer.Start();
        }
        #endregion

        #region viewmodel changed
        /// <summary>
        /// Each case updates only the views tied to one property. Properties not listed are
        /// ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.ImageData):
                    SetupWatchImage();
                    break;
                case nameof(ViewModel.ReferenceOrEan):
                    // An invalid reference replaces the watch image with the no_reference_found
                    // drawable, looked up by name. A later ImageData change loads an image again.
                    if (!ViewModel.IsReferenceValid)
                    {
                        var noReferenceFoundImage = ApplicationContext.GetDrawable(Resources.GetIdentifier("no_reference_found", "drawable", PackageName));
                        watchImageView.SetImageDrawable(noReferenceFoundImage);
                    }
                    // The text is written only when it differs. A value the field already shows
                    // therefore raises no TextChanged and does not restart the timer, while a
                    // value the view model changed is shown in the field.
                    if (referenceEditText.Text != ViewModel.ReferenceOrEan)
                    {
                        referenceEditText.Text = ViewModel.ReferenceOrEan;
                    }
                    break;
                case nameof(ViewModel.IsReferenceValid):
                    // Each error label is visible exactly while its validity flag is false.
                    referenceTextError.Visibility = ViewModel.IsReferenceValid ? ViewStates.Gone : ViewStates.Visible;
                    break;
                case nameof(ViewModel.IsSerialValid):
                    serialNumberTextError.Visibility = ViewModel.IsSerialValid ? ViewStates.Gone : ViewStates.Visible;
                    break;
                case nameof(ViewModel.IsCardIdValid):
                    cardIdTextError.Visibility = ViewModel.IsCardIdValid ? ViewStates.Gone : ViewStates.Visible;
                    break;
                case nameof(ViewModel.IsModelValid):
                    // Only the text colour signals validity here, using the theme's normal or
                    // disabled font colour. This line does not change whether the button can be
                    // clicked.
                    confirmButton.SetTextColor(ViewModel.IsModelValid ? Android.Graphics.Color.ParseColor(ThemeWrapper.FontColor) : Android.Graphics.Color.ParseColor(ThemeWrapper.DisabledFontColor));
                    break;
                case nameof(ViewModel.IsCardIdVisible):
                    cardIdLayout.Visibility = ViewModel.IsCardIdVisible ? ViewStates.Visible : ViewStates.Gone;
                    break;
                case nameof(ViewModel.IsLoading):
                    if (ViewModel.IsLoading)
                    {
                        // MaskType.Black shows the loading indicator over a dark mask.
                        UserDialogs.Instance.ShowLoading(maskType: MaskType.Black);
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
            }
        }
        #endregion

        private void SetupWatchImage()
        {
            // With no image bytes nothing is loaded, so the current drawable stays in place.
            if (ViewModel.ImageData != null && ViewModel.ImageData.Length > 0)
            {
                // Both Glide caches are skipped and the signature changes with the current
                // millisecond, so the bytes are decoded afresh. The same drawable serves as
                // placeholder and error image.
                var options = new RequestOptions()
                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                    .Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None))
                    .Apply(RequestOptions.PlaceholderOf(Resource.Drawable.ic_parflies).FitCenter())
                    .Apply(RequestOptions.ErrorOf(Resource.Drawable.ic_parflies).FitCenter())
                    .Apply(RequestOptions.SignatureOf(new ObjectKey(System.DateTime.Now.Millisecond)));

                Glide
                    .With(this)
                    .Load(ViewModel.ImageData)
                    .Apply(options).Into(watchImageView);
            }

            if (ImageLogo != null && !string.IsNullOrEmpty(ViewModel.WatchBrandCode))
            {
                // Header drawable is looked up by a name built from the brand code; an unknown
                // code resolves to identifier 0, which has no drawable, and the header stays as it is.
                var headerId = Resources.GetIdentifier("confirm_header_" + ViewModel.WatchBrandCode, "drawable", PackageName);
                if (headerId != 0)
                {
                    ImageLogo.SetImageDrawable(ApplicationContext.GetDrawable(headerId));
                }
            }
        }
        #endregion
    }
}
