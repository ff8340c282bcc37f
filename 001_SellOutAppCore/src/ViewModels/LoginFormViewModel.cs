/*
 * Collects the first name, last name and email used to pair the device, writing them straight into
 * a DeviceTokenDTO. Prepare takes that DTO from the stored token or from the navigation parameter,
 * and must run before the name and email properties, which dereference it. On submit, the
 * AcquireDeviceTokenDTO is sent to the REST service; on success the tokens and the shop are saved
 * and the app goes to Home. On an error status or an exception, an alert is shown, the shops are
 * refreshed, and navigation goes to Home if any authorized shop exists, otherwise to Login.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.Services.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using SellOutApp.Core.ViewModels.Base;
using System.Text.RegularExpressions;
using SellOutApp.Core.Services;
using System.Net.Mail;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using Microsoft.AppCenter.Crashes;


namespace SellOutApp.Core.ViewModels
{
    public class LoginFormViewModel : BaseApplicationMvxViewModel<AcquireDeviceTokenDTO>
    {
        /// <summary>
        /// Matches two or more consecutive whitespace characters or any one of @ &amp; ' ( ) &lt;
        /// &gt; #; for example "a  b" with two spaces is rejected.
        /// </summary>
        private readonly string invalidNameChars = @"(\s{2,}|@|&|\'|\(|\)|<|>|#)";
        private readonly Regex regexInvalidNameChars;
        private readonly IKonnectorRestService konnectorRestService;
        private readonly ITokenRepository tokenRepository;
        private readonly IShopRepository shopRepository;

        #region Localized values

        public string TitleText => Utils.Translate("Login.PairTitle");
        public string DescriptionText => Utils.Translate("Login.FormInstructions");
        /// <summary>
        /// These three are fields, translated once at construction, unlike the expression-bodied
        /// texts that translate on every read.
        /// </summary>
        public string FirstnameFieldTitle = Utils.Translate("Login.Firstname");
        public string LastnameFieldTitle = Utils.Translate("Login.Lastname");
        public string EmailFieldTitle = Utils.Translate("Login.Email");
        public string CancelText => Utils.Translate("Global.Cancel");
        public string SubmitText => Utils.Translate("Global.Submit");
        public string FieldError => Utils.Translate("Login.FieldNotValid");

        #endregion

        public LoginFormViewModel(IMvxNavigationService navigationService,
            IKonnectorRestService konnectorRestService,
            ITokenRepository tokenRepository,
            IShopRepository shopRepository) : base(navigationService)
        {
            this.konnectorRestService = konnectorRestService;
            this.tokenRepository = tokenRepository;
            this.shopRepository = shopRepository;
            regexInvalidNameChars = new Regex(invalidNameChars);
        }

        private AcquireDeviceTokenDTO acquireDeviceTokenDTO;
        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public AcquireDeviceTokenDTO AcquireDeviceTokenDTO
        {
            get => acquireDeviceTokenDTO;
            set { acquireDeviceTokenDTO = value; }
        }

        /// <summary>
        /// This is the same object that sits in the request's ShopDevicePair, because Prepare links
        /// it there or takes it from there, so edits to the name and email fields go into the
        /// request that is submitted.
        /// </summary>
        private DeviceTokenDTO deviceTokenDTO;

        public string Firstname
        {
            get => deviceTokenDTO.FirstName;
            set
            {
                // Also raises IsModelValid so the validity the view binds to is recomputed.
                deviceTokenDTO.FirstName = value;
                RaisePropertyChanged(nameof(Firstname));
                RaisePropertyChanged(nameof(IsModelValid));
            }
        }

        /// <summary>
        /// Valid only when the name is not blank and the regex finds no match.
        /// </summary>
        public bool IsFirstnameValid => !string.IsNullOrWhiteSpace(Firstname) && regexInvalidNameChars.Match(Firstname).Length == 0;

        public string Lastname
        {
            get => deviceTokenDTO.LastName;
            set
            {
                deviceTokenDTO.LastName = value;
                RaisePropertyChanged(nameof(Lastname));
                RaisePropertyChanged(nameof(IsModelValid));
            }
        }

        public bool IsLastnameValid => !string.IsNullOrWhiteSpace(Lastname) && regexInvalidNameChars.Match(Lastname).Length == 0;

        public string Email
        {
            get => deviceTokenDTO.Email;
            set
            {
                deviceTokenDTO.Email = value;
                RaisePropertyChanged(nameof(Email));
                RaisePropertyChanged(nameof(IsModelValid));
            }
        }

        /// <summary>
        /// Accepts whatever the MailAddress constructor accepts; any exception, including one for a
        /// null or empty value, gives false.
        /// </summary>
        public bool IsEmailValid
        {
            get
            {
                try
                {
                    MailAddress m = new MailAddress(Email);
                    return true;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Evaluated in order and short-circuits at the first failing check.
        /// </summary>
        public bool IsModelValid => IsEmailValid && IsFirstnameValid && IsLastnameValid;

        public bool IsAlreadyPaired { get; private set; }

        private IMvxAsyncCommand submitCommand;
        /// <summary>
        /// Created once and cached; it sends whatever AcquireDeviceTokenDTO holds when it runs.
        /// </summary>
        public IMvxAsyncCommand Submitcommand =>
             submitCommand ?? (submitCommand = new MvxAsyncCommand(async () => await RegisterDevice(AcquireDeviceTokenDTO)));

        private IMvxAsyncCommand cancelCommand;
        public IMvxAsyncCommand Cancelcommand =>
             cancelCommand ?? (cancelCommand = new MvxAsyncCommand(Close));

        /// <summary>
        /// When a device token is stored, it is reused and linked into the request, and the form is
        /// pre-filled from it; otherwise the token inside the parameter is edited directly.
        /// </summary>
        public override void Prepare(AcquireDeviceTokenDTO parameter)
        {
            AcquireDeviceTokenDTO = parameter;

            var storedDeviceToken = tokenRepository.GetDeviceToken();
            if (storedDeviceToken != null)
            {
                deviceTokenDTO = storedDeviceToken;
                // The pair carries both the stored token object and its Id, so the request refers
                // to the existing device token.
                AcquireDeviceTokenDTO.ShopDevicePair.DeviceToken = deviceTokenDTO;
                AcquireDeviceTokenDTO.ShopDevicePair.DeviceTokenId = deviceTokenDTO.Id;
                IsAlreadyPaired = true;

                // Updating view model so the previous device and user are pre-filled
                RaisePropertyChanged(nameof(Firstname));
                RaisePropertyChanged(nameof(Lastname));
                RaisePropertyChanged(nameof(Email));
            }
            else
            {
                deviceTokenDTO = parameter.ShopDevicePair.DeviceToken;
                IsAlreadyPaired = false;
            }
        }

        /// <summary>
        /// IsLoading is cleared in finally, so it resets after success, after a failure status and
        /// after an exception.
        /// </summary>
        private async Task RegisterDevice(AcquireDeviceTokenDTO token)
        {
            IsLoading = true;

            try
            {
                HttpResponseMessage response = await konnectorRestService.AquireDeviceToken(token);

                if (response.IsSuccessStatusCode)
                {
                    // Success (when the device is successfully paired)

                    var pairedDevice = await Utils.ReadAs<PairedDeviceDTO>(response);

                    // Saving Sell Out token
                    if (pairedDevice.TokenDTO != null)
                    {
                        // Tokens are saved only when the response carries TokenDTO; otherwise the
                        // device token is left as it is, but the shop is still saved and
                        // navigation still goes to Home.
                        tokenRepository.SaveToken(pairedDevice.TokenDTO);

                        // Saving device token and refresh token
                        deviceTokenDTO.Id = pairedDevice.DeviceTokenId; // Saving received token in the shop device token
                        // The refresh token is copied into the device token before it is
                        // persisted, so both are saved together.
                        deviceTokenDTO.RefreshToken = pairedDevice.TokenDTO.RefreshToken;
                        tokenRepository.SaveDeviceToken(deviceTokenDTO);
                    }

                    // The shop returned with the pairing is converted and saved.
                    Shop shop = pairedDevice.ShopDTO.ToShop();
                    shopRepository.Save(shop);

                    // Navigate to Home ViewModel
                    await this.Navigate<HomeViewModel>();
                }
                else
                {
                    // A failure status shows a status-specific alert and then falls back to
                    // navigation based on the known shops.
                    await ShowAlert(response);
                    await NavigateDependingShops();
                }
            }
            catch (Exception e)
            {
                // The exception is reported through App Center Crashes, a generic error is shown,
                // and the same fallback follows.
                Crashes.TrackError(e);

                await UserDialogs.AlertAsync(Utils.Translate("Global.Error"));
                await NavigateDependingShops();
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task NavigateDependingShops()
        {
            //Try to update available shops from Konnector after paired device
            await UpdateShopsFromKonnector();


            // The null-conditional access makes a shop with no brand pass a null code to Contains
            // instead of throwing.
            var shopsAvailable = shopRepository.GetShops().Where(s => SettingsWrapper.BrandCodesAuthorized.Contains(s?.Brand?.Code));

            //If available shops are greater than zero, navigate to home, otherwise, navigate to login
            if (shopsAvailable.Any())
            {
                await this.Navigate<HomeViewModel>();
            }
            else
            {
                await this.Navigate<LoginViewModel>();
            }
        }

        /// <summary>
        /// Any failure is reported and turned into false; the caller ignores the result and works
        /// from whatever shops the repository already holds.
        /// </summary>
        private async Task<bool> UpdateShopsFromKonnector()
        {
            try
            {
                // Uses the Id held in deviceTokenDTO, which is the stored token's Id or the
                // parameter's.
                var response = await konnectorRestService.GetShops(deviceTokenDTO.Id, SettingsWrapper.BrandCodesAuthorized.ToList());
                var searchGuidResults = await 
                    Utils.ReadAs<List<SearchGuidResultDTO>>(response);
                var allShops = searchGuidResults.Select(s => s.ToShop());
                await shopRepository.Update(allShops);

                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                return false;
            }
        }

        private async Task ShowAlert(HttpResponseMessage response)
        {

            // Maps the failure status to a translated message; any status not listed below gets
            // the service-unavailable text.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    await UserDialogs.AlertAsync(Utils.Translate("Login.ErrorWrongBrand"));
                    break;
                
                case HttpStatusCode.NotAcceptable:
                    await UserDialogs.AlertAsync(Utils.Translate("Login.ErrorMaxDevices"));
                    break;

                case HttpStatusCode.InternalServerError:
                    await UserDialogs.AlertAsync(Utils.Translate("Global.InternalServerError"));
                    break;

                case HttpStatusCode.BadRequest:
                    // For 400, the body text is searched for substrings; a body containing
                    // "already paired" gives the already-paired message, and "doesn't exist" gives
                    // the wrong-shop message.
                    var content = await response.Content.ReadAsStringAsync();
                    if (content.Contains("already paired"))
                    {
                        await UserDialogs.AlertAsync(Utils.Translate("Login.ErrorAlreadyPaired"));
                    }
                    else if (content.Contains("doesn't exist"))
                    {
                        await UserDialogs.AlertAsync(Utils.Translate("Login.ErrorWrongShop"));
                    }
                    else
                    {
                        await UserDialogs.AlertAsync(Utils.Translate("Login.ErrorGeneric"));
                    }
                    break;
                // All other status code
                default:
                    await UserDialogs.AlertAsync(Utils.Translate("Global.ServiceUnavailable"));
                    break;
            }

        }
    }
}
