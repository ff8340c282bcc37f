/*
 * One shop entry from the pairs endpoint. UpdateShops turns each entry into a Shop with ToShop.
 */
namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class SearchGuidResultDTO
    {
        public int ShopId { get; set; }
        public string ShopName { get; set; }
        public int? ShopMasterId { get; set; }
        public string BrandCode { get; set; }
        public string ERPNumber { get; set; }
    }
}
