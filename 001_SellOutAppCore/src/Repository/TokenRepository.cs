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
        /// Blocks until the write is done, so a read right after gets the new token and a failed
        /// write reaches the caller.
        /// </summary>
        public void SaveDeviceToken(DeviceTokenDTO deviceToken)
        {
            Task.Run(() => _storageRepository.SaveAsync(KEY_tokenDevice, deviceToken)).Wait();
        }

        public void SaveToken(TokenDTO token)
        {
            Task.Run(() => _storageRepository.SaveAsync(KEY_token, token)).Wait();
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
        /// Both deletes are waited for, so no token is cached when this returns, and their
        /// failures reach the catch below.
        /// </summary>
        public void ClearAllTokens()
        {
            try
            {

                Task.Run(() =>
                {
                    return _storageRepository.DeleteAllAsync<TokenDTO>();
                }).Wait();

                Task.Run(() =>
                {
                    return _storageRepository.DeleteAllAsync<DeviceTokenDTO>();
                }).Wait();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
