/*
 * Access token with its expiry and refresh token. ConfigureToken refreshes it once ExpireDate is
 * reached.
 */
using System;

namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class TokenDTO
    {
        public string AccessToken { get; set; }
        public DateTime ExpireDate { get; set; }
        public string RefreshToken { get; set; }
    }
}
