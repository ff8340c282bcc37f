using System;

namespace SellOutApp.Core.Model
{
    /// <summary>
    /// What the home screen hands to the scan, summary and settings screens: the shop, dates,
    /// device and seller choices, and what the scan steps found so far.
    /// </summary>
    public class ShopUserData
    {
        public Shop SelectedShop { get; set; }

        public DateTime SalesDateTime { get; set; }

        public DateTime? WarrantyDate { get; set; }

        public string DeviceName { get; set; }

        public string DeviceCode { get; set; }

        public string DeviceTokenId { get; set; }

        public bool SellOutIsReturn { get; set; }

        /// <summary>
        /// The MetadataHelper.ClientNationality value name, or null.
        /// </summary>
        public string ClientNationality { get; set; }

        public bool IsAlreadyPaired { get; set; }

        public Datamatrix Datamatrix { get; set; }

        public QRCode QRCode { get; set; }

        public bool WarrantyCardValidated { get; set; }
    }
}
