/*
 * Device token record with its owner's details and refresh token, nested in ShopDevicePairDTO.
 */
namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class DeviceTokenDTO
    {
        public int Id { get; set; }
        public string DeviceName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string RefreshToken { get; set; }
    }
}
