/*
 * Shows a form with first name, last name and email fields, copies each edit into the view model
 * and shows or hides each field's error label from the view model's validity flags. OnCreate looks
 * up the views once and fills titles, error texts and button labels from the view model. OnResume
 * attaches the text, click and property-change handlers and OnPause detaches them, so the view
 * model is only updated while the screen is in the foreground. When the view model raises
 * PropertyChanged for a field, ViewModel_PropertyChanged refreshes that field's label. If the view
 * model reports it is already paired, OnResume runs the submit command without user input.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using Android.Widget;
using Android.Views;
using Android.Text;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// Portrait only; SingleTask means a new launch reuses an existing instance in its task instead
    /// of stacking a second form.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class LoginFormActivity : BaseApplicationMvxActivity<LoginFormViewModel>, View.IOnTouchListener
    {
        protected override int LayoutId => Resource.Layout.LoginFormActivity;

        private View headerView;
        /// <summary>
        /// The views are kept in fields so that OnResume and OnPause attach and detach handlers on
        /// the same objects.
        /// </summary>
        private EditText firstnameEditText;
        private TextView firstnameErrorText;
        private EditText lastnameEditText;
        private TextView lastnameErrorText;
        private EditText emailEditText;
        private TextView emailErrorText;
        private TextView cancelButton;
        private TextView submitButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.headerView = FindViewById<View>(Resource.Id.header);
            this.headerView.SetBackgroundColor(ThemeTextColor);
            FindViewById<TextView>(Resource.Id.title).Text = ViewModel.TitleText;
            FindViewById<TextView>(Resource.Id.description).Text = ViewModel.DescriptionText;


            var firstnameFieldTile = FindViewById<TextView>(Resource.Id.firstnameFieldTitle);
            firstnameFieldTile.Text = ViewModel.FirstnameFieldTitle;
            SetViewTextColorToThemeColor(firstnameFieldTile);
               
            this.firstnameEditText = FindViewById<EditText>(Resource.Id.firstnameFieldEdit);
            // Each field's keyboard action key shows Done instead of moving on to the next field.
            this.firstnameEditText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
            // The shared OnTouch handler below runs on any touch of this field, before the field's
            // own touch handling.
            this.firstnameEditText.SetOnTouchListener(this);

            this.firstnameErrorText = FindViewById<TextView>(Resource.Id.firstnameError);
            // The error text is set once here, and only its visibility changes later; its starting
            // visibility comes from the layout.
            this.firstnameErrorText.Text = this.ViewModel.FieldError;

            var lastnameFieldTile = FindViewById<TextView>(Resource.Id.lastnameFieldTitle);
            lastnameFieldTile.Text = ViewModel.LastnameFieldTitle;
            SetViewTextColorToThemeColor(lastnameFieldTile);

            this.lastnameEditText = FindViewById<EditText>(Resource.Id.lastnameFieldEdit);
            this.lastnameEditText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
            this.lastnameEditText.SetOnTouchListener(this);

            this.lastnameErrorText = FindViewById<TextView>(Resource.Id.lastnameError);
            this.lastnameErrorText.Text = this.ViewModel.FieldError;

            var emailFieldTile = FindViewById<TextView>(Resource.Id.emailFieldTitle);
            emailFieldTile.Text = ViewModel.EmailFieldTitle;
            SetViewTextColorToThemeColor(emailFieldTile);

            this.emailEditText = FindViewById<EditText>(Resource.Id.emailFieldEdit);
            this.emailEditText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
            this.emailEditText.SetOnTouchListener(this);

            this.emailErrorText = FindViewById<TextView>(Resource.Id.emailError);
            this.emailErrorText.Text = this.ViewModel.FieldError;

            this.cancelButton = FindViewById<TextView>(Resource.Id.cancelButton);
            this.cancelButton.Text = this.ViewModel.CancelText;
            this.SetViewTextColorToThemeColor(this.cancelButton);

            this.submitButton = FindViewById<TextView>(Resource.Id.submitButton);
            this.submitButton.Text = this.ViewModel.SubmitText;
            this.SetViewTextColorToThemeColor(this.submitButton);
        }

        protected override async void OnResume()
        {
            base.OnResume();


            // Subscribing here pairs with the unsubscribing in OnPause, so each resume adds
            // exactly one handler; subscribing in OnCreate would leave the handlers off after the
            // first pause.
            this.firstnameEditText.TextChanged += this.FirstnameEditText_TextChanged;
            this.lastnameEditText.TextChanged += this.LastnameEditText_TextChanged;
            this.emailEditText.TextChanged += this.EmailEditText_TextChanged;
            this.cancelButton.Click += this.CancelButton_Click;
            this.submitButton.Click += this.SubmitButton_Click;

            ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;

            // This path skips FormValidation, so the error labels are not refreshed before this
            // submit.
            if (this.ViewModel.IsAlreadyPaired)
            {
                await this.ViewModel.Submitcommand?.ExecuteAsync();
            }
        }


        protected override void OnPause()
        {
            base.OnPause();

            // These removals must stay in step with the additions in OnResume, or each handler
            // would run twice after the next resume.
            this.firstnameEditText.TextChanged -= this.FirstnameEditText_TextChanged;
            this.lastnameEditText.TextChanged -= this.LastnameEditText_TextChanged;
            this.emailEditText.TextChanged -= this.EmailEditText_TextChanged;
            this.cancelButton.Click -= this.CancelButton_Click;
            this.submitButton.Click -= this.SubmitButton_Click;

            ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
        }

        private void FirstnameEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Runs on every keystroke, so the view model always holds the text currently on
            // screen.
            ViewModel.Firstname = e.Text.ToString();
        }

        private void LastnameEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            ViewModel.Lastname = e.Text.ToString();
        }

        private void EmailEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            ViewModel.Email = e.Text.ToString();
        }

        /// <summary>
        /// Any touch on any of the three fields makes all three focusable in touch mode. Returning
        /// false leaves the event unconsumed, so the field still gets focus and shows the cursor.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            this.firstnameEditText.FocusableInTouchMode = true;
            this.lastnameEditText.FocusableInTouchMode = true;
            this.emailEditText.FocusableInTouchMode = true;
            return false;
        }

        private async void CancelButton_Click(object sender, EventArgs e)
        {
            await this.ViewModel.Cancelcommand?.ExecuteAsync();
        }

        /// <summary>
        /// FormValidation runs first so every error label matches the current values, even for
        /// fields never typed in. Whether submit then runs depends on IsModelValid alone; for
        /// example, if IsEmailValid is false, the email label shows and submit runs only if
        /// IsModelValid is true.
        /// </summary>
        private void SubmitButton_Click(object sender, EventArgs e)
        {
            this.FormValidation();
            if (this.ViewModel.IsModelValid) 
            { 
                this.ViewModel.Submitcommand?.ExecuteAsync();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.ViewModel.Firstname))
            {
                this.FirstnameFieldValidation();
            }
            if (e.PropertyName == nameof(this.ViewModel.Lastname))
            {
                this.LastnameFieldValidation();
            }
            if (e.PropertyName == nameof(this.ViewModel.Email))
            {
                this.EmailFieldValidation();
            }
            // While loading, submit is disabled and a black-masked loading dialog covers the
            // screen, so a second submit cannot start; when loading ends, both are undone.
            if (e.PropertyName == nameof(this.ViewModel.IsLoading))
            {
                if (this.ViewModel.IsLoading)
                {
                    this.submitButton.Enabled = false;
                    UserDialogs.Instance.ShowLoading(maskType: MaskType.Black);
                }
                else
                {
                    this.submitButton.Enabled = true;
                    UserDialogs.Instance.HideLoading();
                }
            }
        }
        private void FirstnameFieldValidation()
        {
            // Gone rather than Invisible removes the label from layout, so the space closes up
            // when the field is valid.
            this.firstnameErrorText.Visibility = ViewModel.IsFirstnameValid ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LastnameFieldValidation()
        {
            this.lastnameErrorText.Visibility = ViewModel.IsLastnameValid ? ViewStates.Gone : ViewStates.Visible;
        }

        private void EmailFieldValidation()
        {
            this.emailErrorText.Visibility = ViewModel.IsEmailValid ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Refreshes all three labels at once; SubmitButton_Click calls it before checking
        /// IsModelValid.
        /// </summary>
        private void FormValidation()
        {
            this.FirstnameFieldValidation();
            this.LastnameFieldValidation();
            this.EmailFieldValidation();
        }

    }
}
