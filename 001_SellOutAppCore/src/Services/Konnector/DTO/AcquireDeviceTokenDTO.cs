/*
 * Request body that AquireDeviceToken serializes to JSON to pair the device and obtain a token.
 */
using System.Collections.Generic;

namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class AcquireDeviceTokenDTO
    {
        public ShopDevicePairDTO ShopDevicePair { get; set; }
        public string Message { get; set; }
        public string Hash { get; set; }
        public List<string> BrandCodes { get; set; }
    }
}
