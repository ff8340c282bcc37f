/*
 * One sell-out transaction that ManageSellout posts as JSON. Ids, dates, quantity and type fields
 * are value types and so always carry a value. Warranty date, latitude and longitude are nullable
 * and may be absent, and Metadata holds extra string pairs.
 */
using System;
using System.Collections.Generic;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class TransactionalDataDTO
    {
        public int Type { get; set; }
        public int BrandId { get; set; }
        public DateTime Date { get; set; }
        public int ShopId { get; set; }
        public int ShopMasterId { get; set; }
        public string MaterialNr { get; set; }
        public string SerialNr { get; set; }
        public int Quantity { get; set; }
        public int SellOutTranType_Id { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Also forms the device-id segment of the manage-sellout URL.
        /// </summary>
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int ImportTypeId { get; set; }
        public int TransactionTypeId { get; set; }
        public Picture WarrantyCardPicture { get; set; }
        public DateTime? WarrantyDate { get; set; }
        public string WarrantyCardNumber { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string DeviceName { get; set; }
        public string DeviceCode { get; set; }
        public string StaffName { get; set; }
        public IDictionary<string, string> Metadata { get; set; }
	}
}
