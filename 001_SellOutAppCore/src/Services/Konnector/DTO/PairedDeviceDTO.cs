/*
 * Body of the refresh response; ConfigureToken takes only its TokenDTO and stores it.
 */
namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class PairedDeviceDTO
    {
        public TokenDTO TokenDTO { get; set; }
        public SearchGuidResultDTO ShopDTO { get; set; }
        public int DeviceTokenId { get; set; }
    }
}
