/*
 * Wraps one SellOutData record as a list item. Its properties read and write straight through to
 * the record and raise change notifications. Tapping the item runs ShowChoiceCommand, which offers
 * send and delete actions given by the owning screen as delegates. Records that are sent, syncing
 * or pending validation get no menu; unauthorized ones get an alert instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;

namespace SellOutApp.Core.ViewModels.Items
{
    public class ScanItemViewModel : MvxNotifyPropertyChanged
    {
        #region Constructors

        private readonly IUserDialogs userDialogs;
        
        public ScanItemViewModel(IUserDialogs userDialogs, SellOutData sellout, Func<SellOutData, Task> sendAction, Func<SellOutData, Task> deleteAction, bool isConnected)
        {
            this.userDialogs = userDialogs;
            
            SellOutData = sellout;
            IsConnected = isConnected;

            // BrandCode wins when present; otherwise the brand is derived from the material
            // number. It is computed only here, so later edits to ReferenceOrEan leave WatchBrand
            // unchanged.
            WatchBrand = string.IsNullOrEmpty(sellout.BrandCode) ? SettingsWrapper.BrandForEanOrReference(sellout.MaterialNr) : SettingsWrapper.BrandForBrandCode(sellout.BrandCode);
            
            ShowChoiceCommand = new MvxAsyncCommand(ShowChoice);
            // SendCommand passes on whatever record it is executed with, while DeleteCommand
            // always passes the sellout given to this constructor.
            SendCommand = new MvxAsyncCommand<SellOutData>(async data => await sendAction(data));
            DeleteCommand = new MvxAsyncCommand(async () => await deleteAction(sellout));
        }

        #endregion

        #region Properties

        SellOutData SellOutData { get; }
        
        /// <summary>
        /// Returns the status.
        /// </summary>
        /// <value>The status.</value>
        public SyncStatus Status
        {
            get => SellOutData.SyncStatus;
            set
            {
                SellOutData.SyncStatus = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
        
        /// <summary>
        /// Returns the reference number or EAN of the watch.
        /// </summary>
        /// <value>The reference number or EAN.</value>
        public string ReferenceOrEan
        {
            // The getter prefers ResolvedMaterialNr, but the setter writes MaterialNr. Once a
            // resolved number exists, setting this property does not change what it returns.
            get => !string.IsNullOrEmpty(SellOutData.ResolvedMaterialNr) ? SellOutData.ResolvedMaterialNr : SellOutData.MaterialNr;
            set
            {
                SellOutData.MaterialNr = value;
                RaisePropertyChanged(nameof(ReferenceOrEan));
            }
        }

        public string WatchNumber
        {
            get => SellOutData.SerialNr;
            set
            {
                SellOutData.SerialNr = value;
                RaisePropertyChanged(nameof(WatchNumber));
            }
        }

        public string CardId
        {
            get => SellOutData.WarrantyCardNumber;
            set
            {
                SellOutData.WarrantyCardNumber = value;
                RaisePropertyChanged(nameof(CardId));
            }
        }
        public string ShopName
        {
            get => SellOutData.ShopName;
            set
            {
                SellOutData.ShopName = value;
                RaisePropertyChanged(nameof(ShopName));
            }
        }
        public bool IsCardIdVisible => WatchBrand == Services.Brand.Dorvera;

        public bool IsWarrantyCardValidated => SellOutData.WarrantyCardValidated;

        /// <summary>
        /// Prefixes the stored metadata value with "ClientNationality", so a value "CH" gives
        /// "ClientNationalityCH"; the result is null when the key is absent.
        /// </summary>
        public string ClientNationality => SellOutData.Metadata.ContainsKey("ClientNationality") ? $"ClientNationality{SellOutData.Metadata["ClientNationality"]}" : null;
        
        /// <summary>
        /// "g" is the current culture's short date plus short time pattern.
        /// </summary>
        public string ScanTimeString => SellOutData.CreatedDate.ToString("g");
        public Services.Brand WatchBrand { get; }

        public string ErrorMessage { get; set; }

        public int SellOutValue => SellOutData.Quantity;
        
        /// <summary>
        /// A quantity of zero counts as a sale; only negative quantities are returns, which
        /// switches the send label to History.ActionReturn.
        /// </summary>
        public bool IsSale => SellOutData.Quantity >= 0;
        
        public bool IsConnected { get; }
        
        #endregion

        #region Commands
        
        public IMvxAsyncCommand ShowChoiceCommand { get; }

        public IMvxAsyncCommand<SellOutData> SendCommand { get; }
        
        public IMvxAsyncCommand DeleteCommand { get; }

        #endregion

        #region Private methods
        
        async Task ShowChoice()
        {
            if (SyncStatus.Sent.Equals(Status) || SyncStatus.Syncing.Equals(Status) || SyncStatus.PendingValidation.Equals(Status))
            {
                return;       
            }

            if (SyncStatus.ErrorNotAuthorized.Equals(Status))
            {
                // An unauthorized item shows only this alert, so it can be neither resent nor
                // deleted from this menu.
                await userDialogs.AlertAsync(Helpers.Utils.Translate("Confirm.WrongBrand"));
            }
            else
            {
                var options = CreateOptions();
                userDialogs.ActionSheet(new ActionSheetConfig
                {
                    UseBottomSheet = true,
                    Options = options,
                    Cancel = new ActionSheetOption(Helpers.Utils.Translate("Global.Cancel")),
                    Title = Helpers.Utils.Translate("History.ActionPrompt",Status)
                });
            }
        }

        public List<ActionSheetOption> CreateOptions()
        {
            var options = new List<ActionSheetOption>();

            // IsConnected was fixed when the item was built, so the send option reflects
            // connectivity at that moment, not now.
            if (IsConnected)
            {
                options.Add(new ActionSheetOption(Helpers.Utils.Translate(IsSale ? "History.ActionConfirm" : "History.ActionReturn"), async () =>
                {
                    // Marking the record Syncing before sending makes a repeated tap return early
                    // in ShowChoice.
                    Status = SyncStatus.Syncing;
                    SellOutData.SyncStatus = SyncStatus.Syncing;
                    await SendCommand.ExecuteAsync(SellOutData);
                }));
            }

            // Delete is offered in every case that reaches the menu, even offline.
            options.Add(new ActionSheetOption(Helpers.Utils.Translate("History.ActionDelete"), async () =>
            {
                await DeleteCommand.ExecuteAsync();
            }));

            return options;
        }
        #endregion

    }
}
