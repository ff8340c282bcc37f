using System;
using System.Collections.Generic;

namespace SellOutApp.Core.Model
{
    /// <summary>
    /// One sale (Quantity 1) or return (Quantity -1) as stored on the phone under its
    /// TransactionId until it is sent.
    /// </summary>
    public class SellOutData
    {
        public string TransactionId { get; set; }

        /// <summary>
        /// The scanned or typed reference or EAN.
        /// </summary>
        public string MaterialNr { get; set; }

        /// <summary>
        /// The reference the back office found for MaterialNr.
        /// </summary>
        public string ResolvedMaterialNr { get; set; }

        public bool IsMaterialNrResolved { get; set; }

        public string SerialNr { get; set; }

        /// <summary>
        /// Null while the serial could not be checked.
        /// </summary>
        public bool? IsSerialNumberValidated { get; set; }

        public string BrandCode { get; set; }

        public DateTime Date { get; set; }

        public DateTime CreatedDate { get; set; }

        public int ShopId { get; set; }

        public int ShopMasterId { get; set; }

        public string ShopName { get; set; }

        public int Quantity { get; set; }

        public Picture WarrantyCardPicture { get; set; }

        public string WarrantyCardNumber { get; set; }

        public bool WarrantyCardValidated { get; set; }

        public DateTime WarrantyDate { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public SyncStatus SyncStatus { get; set; }

        public IDictionary<string, string> Metadata { get; set; }
    }
}
