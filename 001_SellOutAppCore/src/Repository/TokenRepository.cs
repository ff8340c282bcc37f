using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using SellOutApp.Core.Services.Konnector.DTO;

namespace SellOutApp.Core.Repository
{
    public class TokenRepository : ITokenRepository
    {
        private readonly IStorageRepository _storageRepository;

        private static string KEY_tokenDevice => "token_device";
        private static string KEY_token => "token";

        public TokenRepository(IStorageRepository storageRepository)
        {
            _storageRepository = storageRepository;
        }

        /// <summary>
        /// async void: callers cannot await the write or observe its failure.
        /// </summary>
        public async void SaveDeviceToken(DeviceTokenDTO deviceToken)
        {
            await _storageRepository.SaveAsync(KEY_tokenDevice, deviceToken);
        }

        public async void SaveToken(TokenDTO token)
        {
            await _storageRepository.SaveAsync(KEY_token, token);
        }

        /// <summary>
        /// Blocks until the cached device token is read; a missing key or any load error yields
        /// null.
        /// </summary>
        public DeviceTokenDTO GetDeviceToken()
        {
            try
            {
                // Waiting inside Task.Run keeps the continuation off the caller's synchronization
                // context, avoiding a deadlock on the UI thread.
                return Task.Run(() =>
                {
                    return _storageRepository.LoadAsync<DeviceTokenDTO>(KEY_tokenDevice).Result;
                }).Result;
            }
            catch
            {
                return null;
            }
        }

        public TokenDTO GetToken()
        {
            try
            {
                return Task.Run(() =>
                {
                    return _storageRepository.LoadAsync<TokenDTO>(KEY_token).Result;
                }).Result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both deletes are started and not awaited, so tokens may still be cached when this
        /// returns, and their failures never reach the catch below.
        /// </summary>
        public void ClearAllTokens()
        {
            try
            {

                Task.Run(() =>
                {
                    return _storageRepository.DeleteAllAsync<TokenDTO>();
                });

                Task.Run(() =>
                {
                    return _storageRepository.DeleteAllAsync<DeviceTokenDTO>();
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
