/*
 * Maps between the app's confirmation model, the stored SellOutData record and the Konnector DTOs.
 * ToSellOutData turns a ConfirmData into a record tagged with shop, brand, a warranty-card picture
 * and a sync status. ToTransactionalData then turns that record into a transactional DTO of type
 * ErpDataType.SellOut, and ToShop builds a Shop from a search result. Each is an extension method
 * that only reads its input.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Konnector.DTO;

namespace SellOutApp.Core.Model
{
    public static class Converter
    {
        /// <summary>
        /// Needs SelectedShop and WarrantyCardNumber set, since both are dereferenced without a
        /// null check. The image bytes are wrapped as a PNG picture whose upload type names only
        /// the given brand code.
        /// </summary>
        public static SellOutData ToSellOutData(this ConfirmData confirmData, string brandCode, Location position = null)
        {
            var picture = new Picture
            {
                Content = confirmData.LastImageBytes,
                MimeType = "image/png",
                UploadType = new UploadType()
                {
                    Brand = new List<Brand>
                        {
                            new Brand() { Code = brandCode}
                        }
                }
            };

            // TransactionId joins shop Id, brand code and the scan time written as day, month,
            // year, hours, minutes and seconds with no separators, so shop 42 with brand XY yields
            // an id beginning 42XY. Quantity is -1 for a return and 1 otherwise, and a missing
            // ShopMasterId becomes 0.
            var sellOut = new SellOutData()
            {
                TransactionId = string.Format("{0}{1}{2:ddMMyyyHHmmss}", confirmData.SelectedShop.Id, brandCode, confirmData.ScanTime),
                MaterialNr = confirmData.ReferenceNumber,
                ResolvedMaterialNr = confirmData.RetrivedMaterialNr,
                IsMaterialNrResolved = !string.IsNullOrEmpty(confirmData.RetrivedMaterialNr),
                SerialNr = confirmData.WatchNumber,
                IsSerialNumberValidated = confirmData.IsWatchNumberValidated,
                BrandCode = brandCode,
                Date = confirmData.TransactionDate,
                CreatedDate = confirmData.TransactionDate,
                ShopId = confirmData.SelectedShop.Id,
                ShopMasterId = confirmData.SelectedShop.ShopMasterId.GetValueOrDefault(),
                Quantity = confirmData.IsReturn ? -1 : 1,
                WarrantyCardPicture = picture,
                WarrantyCardNumber = confirmData.WarrantyCardNumber.ToUpper(),
                WarrantyCardValidated = confirmData.WarrantyCardValidated,
                WarrantyDate = confirmData.WarrantyDate,
                ShopName = $"#{confirmData.SelectedShop.ERPNumber} - {confirmData.SelectedShop.Name}",
            };

            // Must run after BrandCode, WarrantyCardValidated, IsMaterialNrResolved and
            // IsSerialNumberValidated are set. A record that needs validation waits as
            // PendingValidation; any other is Pending, ready to send.
            sellOut.SyncStatus = sellOut.NeedValidation() ? SyncStatus.PendingValidation : SyncStatus.Pending;

            // Latitude and Longitude keep their defaults when no position is passed.
            if (position != null)
            {
                sellOut.Longitude = position.Longitude;
                sellOut.Latitude = position.Latitude;
            }

            // Metadata is always assigned, and it is empty unless ClientNationality is present, so
            // this method never leaves it null.
            var dictionary = new Dictionary<string, string>();

            if (confirmData.ClientNationality != null)
                dictionary.Add("ClientNationality", confirmData.ClientNationality);
            
            sellOut.Metadata = dictionary;

            return sellOut;
        }

        /// <summary>
        /// True when a record must wait as PendingValidation for its check; unknown brands never need
        /// it.
        /// </summary>
        static bool NeedValidation(this SellOutData sellOut)
        {
            switch (SettingsWrapper.BrandForBrandCode(sellOut.BrandCode))
            {
                case Services.Brand.Dorvera:
                    return !sellOut.WarrantyCardValidated;
                case Services.Brand.Syrarex:
                case Services.Brand.Evbelor:
                case Services.Brand.Dortanor:
                    // A null serial validation counts as unvalidated, while a false value does not
                    // trigger PendingValidation.
                    return !sellOut.IsMaterialNrResolved || !sellOut.IsSerialNumberValidated.HasValue;
                default:
                    return false;
            }
        }

        public static TransactionalDataDTO ToTransactionalData(this SellOutData sellOut, string createdBy, string deviceName, string deviceCode)
        {
            // Material and serial numbers are upper-cased, with null kept as null.
            // SellOutTranType_Id is 1 for quantity 1 and 12 for anything else, so a return with
            // quantity -1 gets 12. CreatedDate is the time of conversion, not the record's own
            // CreatedDate.
            var transactionalData = new TransactionalDataDTO()
            {
                Type = (int)ErpDataType.SellOut,
                Date = sellOut.Date,
                ShopId = sellOut.ShopId,
                ShopMasterId = sellOut.ShopMasterId,
                MaterialNr = sellOut.MaterialNr?.ToUpper(),
                SerialNr = sellOut.SerialNr?.ToUpper(),
                Quantity = sellOut.Quantity,
                SellOutTranType_Id = sellOut.Quantity == 1 ? 1 : 12,
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now,
                ImportTypeId = 15,
                TransactionTypeId = 1, // 1 For Sell Out
                WarrantyCardPicture = sellOut.WarrantyCardPicture,
                WarrantyDate = sellOut.WarrantyDate,
                WarrantyCardNumber = sellOut.WarrantyCardNumber,
                Latitude = sellOut.Latitude,
                Longitude = sellOut.Longitude,
                DeviceName = deviceName,
                DeviceCode = deviceCode,
                Metadata = sellOut.Metadata
            };

            // A resolved material number replaces the upper-cased entered one and is passed on as
            // stored, without upper-casing.
            if (sellOut.IsMaterialNrResolved)
                transactionalData.MaterialNr = sellOut.ResolvedMaterialNr;

            return transactionalData;
        }

        /// <summary>
        /// The Shop's Brand carries only the code; its Id and Name stay at their defaults.
        /// </summary>
        public static Shop ToShop(this SearchGuidResultDTO searchGuidResult)
        {
            return new Shop()
            {
                Name = searchGuidResult.ShopName,
                Id = searchGuidResult.ShopId,
                ShopMasterId = searchGuidResult.ShopMasterId,
                Brand = new Brand() { Code = searchGuidResult.BrandCode },
                ERPNumber = searchGuidResult.ERPNumber,
            };
        }
    }
}
