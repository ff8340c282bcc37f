/*
 * Mutable holder for one confirmation's scan, watch, warranty-card, shop, device and nationality
 * details, which Converter.ToSellOutData reads to build a SellOutData record. The three DateTime
 * properties store the value as set and convert it on each read with ToLocalTime.
 */
using SellOutApp.Core.Services;
using System;

namespace SellOutApp.Core.Model
{
    public class ConfirmData
    {
        DateTime scanTime;
        DateTime warrantyDate;
        DateTime transactionDate;

        public ConfirmData()
        {
            ScanTime = DateTime.Now;
        }

        public DateTime ScanTime
        {
            // ToLocalTime treats an Unspecified value as UTC and shifts it, while a Local value
            // such as the constructor's DateTime.Now comes back unchanged; WarrantyDate and
            // TransactionDate read the same way.
            get => scanTime.ToLocalTime();
            set => scanTime = value;
        }

        public string ReferenceNumber { get; set; }

        public string RetrivedMaterialNr { get; set; }

        public string WatchNumber { get; set; }

        public bool? IsWatchNumberValidated { get; set; }

        public bool IsReturn { get; set; }

        public Shop SelectedShop { get; set; }

        public byte[] LastImageBytes { get; set; }

        public bool IsSkippedScan { get; set; }

        public string WarrantyCardNumber { get; set; }

        public bool WarrantyCardValidated { get; set; }

        public DateTime WarrantyDate
        {
            get => warrantyDate.ToLocalTime();
            set => warrantyDate = value;
        }

        public DateTime TransactionDate
        {
            get => transactionDate.ToLocalTime();
            set => transactionDate = value;
        }

        public bool IsAlreadyPaired { get; set; }
        public string DeviceName { get; set; }
        public string DeviceCode { get; set; }
        public string DeviceTokenId { get; set; }

        public string ClientNationality { get; set; }
    }
}
