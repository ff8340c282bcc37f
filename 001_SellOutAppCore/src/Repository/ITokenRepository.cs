using SellOutApp.Core.Services.Konnector.DTO;

namespace SellOutApp.Core.Repository
{
    public interface ITokenRepository
    {
        void SaveDeviceToken(DeviceTokenDTO deviceToken);

        void SaveToken(TokenDTO token);

        /// <summary>
        /// Null when none is stored.
        /// </summary>
        DeviceTokenDTO GetDeviceToken();

        /// <summary>
        /// Null when none is stored.
        /// </summary>
        TokenDTO GetToken();

        void ClearAllTokens();
    }
}
