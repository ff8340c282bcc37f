/*
 * Links a shop pairing Guid to a device token, whose id may be null.
 */
namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class ShopDevicePairDTO
    {
        public int Id { get; set; }
        public int? DeviceTokenId { get; set; }
        public string Guid { get; set; }
        public DeviceTokenDTO DeviceToken { get; set; }
    }
}
