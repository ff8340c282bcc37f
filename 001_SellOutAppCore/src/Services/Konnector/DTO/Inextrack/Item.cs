/*
 * Item codes and description of the product that a WarrantyInfo refers to.
 */
namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class Item
    {
        public string QueryId { get; set; }
        public string ItemCode { get; set; }
        public string ProductCode { get; set; }
        public string Descripiton { get; set; }
    }
}
