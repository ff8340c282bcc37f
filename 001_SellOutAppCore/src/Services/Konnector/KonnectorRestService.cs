/*
 * Calls the Konnector HTTP API through a shared client. Every call except acquiring or refreshing
 * a token first runs ConfigureToken. It loads the stored token, refreshes and saves it when
 * expired, and sets the access token on the client. When that step fails, the methods returning
 * HttpResponseMessage send nothing and return a response carrying the failure status, while
 * GetWarrantyInfo throws. UpdateShops fetches the device's paired shops and stores them through
 * the shop repository, falling back to the stored list.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services.Interfaces;
using System.Collections.Generic;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.WarrantyCheck;
using Connectivity = Xamarin.Essentials.Connectivity;

namespace SellOutApp.Core.Services.Konnector
{
    public class KonnectorRestService : IKonnectorRestService
    {
        private readonly IKonnectorRestClient _konnectorRestClient;
        private readonly ITokenRepository _tokenRepository;
        private readonly IShopRepository _shopRepository;

        public KonnectorRestService(IKonnectorRestClient konnectorRestClient, ITokenRepository tokenRepository, IShopRepository shopRepository)
        {
            _konnectorRestClient = konnectorRestClient;
            _tokenRepository = tokenRepository;
            _shopRepository = shopRepository;
        }

        /// <summary>
        /// Needs no stored token, so it skips ConfigureToken. The DTO is sent as the JSON body.
        /// </summary>
        public async Task<HttpResponseMessage> AquireDeviceToken(AcquireDeviceTokenDTO acquireDeviceToken)
        {
            var data = WriteContent(acquireDeviceToken);
            return await _konnectorRestClient.Client.PostAsync("api/token/device", data);
        }

        public async Task<HttpResponseMessage> RefreshDeviceToken(TokenDTO previousToken)
        {
            // Only the refresh token is sent, serialized as a JSON string value.
            var data = WriteContent(previousToken.RefreshToken);
            return await _konnectorRestClient.Client.PostAsync("api/token/device/refresh", data);
        }

        public async Task<HttpResponseMessage> ManageSellout(TransactionalDataDTO transactionalData)
        {
            var responseErrorToken = await ConfigureToken();
            if (responseErrorToken == HttpStatusCode.OK)
            {
                try
                {
                    var data = WriteContent(transactionalData);
                    // The catch wraps any failure of serializing or posting, network errors
                    // included, as an ArgumentException.
                    return await _konnectorRestClient.Client.PostAsync($"api/transactional-data/manage-sellout/device-id/{transactionalData.CreatedBy}", data);
                }
                catch (Exception exc)
                {
                    throw new ArgumentException("Failed to serialize transactionalData", exc);
                }
            }
            else
            {
                // No request is sent. With no stored token, for example, the caller gets a 403
                // response and should check IsSuccessStatusCode.
                return new HttpResponseMessage(responseErrorToken);
            }
        }

        public async Task<HttpResponseMessage> GetShops(int deviceTokenId, List<string> brandCodes)
        {
            var responseErrorToken = await ConfigureToken();
            if (responseErrorToken == HttpStatusCode.OK)
            {
                try
                {
                    // The brand list travels as one URL-encoded JSON array, so codes A and B are
                    // sent as the encoded form of ["A","B"].
                    var jsonBrandCodes = System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(brandCodes));
                    return await _konnectorRestClient.Client.GetAsync($"api/pairs/device/{deviceTokenId}?brands={jsonBrandCodes}");
                }
                catch (Exception exc)
                {
                    throw new ArgumentException("Failed to update shops", exc);
                }
            }
            else
            {
                return new HttpResponseMessage(responseErrorToken);
            }
        }

		/// <summary>
		/// Throws instead of returning a response. A 400 becomes WarrantyCheckException; any other
		/// failure status, or a token failure, becomes an Exception that names the status.
		/// </summary>
		public async Task<GenericWarrantyDto> GetWarrantyInfo(string brandCode, string id)
		{
			var responseErrorToken = await ConfigureToken();
			if (responseErrorToken == HttpStatusCode.OK)
			{
				var response = await _konnectorRestClient.Client.GetAsync($"api/warrantyCheck/{brandCode}/{id}");

				if (response.IsSuccessStatusCode)
				{
					return JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(GenericWarrantyDto)) as GenericWarrantyDto;
				}

				if (response.StatusCode == HttpStatusCode.BadRequest)
				{
					throw new Model.WarrantyCheckException("Serial not found");
				}

				throw new Exception($"Unexpected error returned from Konnector, response was {response.StatusCode} {response.ReasonPhrase}");
			}

			throw new Exception($"Token error: {responseErrorToken}");
		}

		public async Task<HttpResponseMessage> GetProductPicture(string reference)
        {
            var responseErrorToken = await ConfigureToken();

            if (responseErrorToken == HttpStatusCode.OK)
            {
                try
                {
                    // Returns the raw response; the caller reads the picture from its content.
                    return await _konnectorRestClient.Client.GetAsync($"api/products/{reference}/picture");
                }
                catch (Exception exc)
                {
                    throw new ArgumentException("Failed to get product picture", exc);
                }
            }
            else
            {
                return new HttpResponseMessage(responseErrorToken);
            }
        }

        private HttpContent WriteContent<T>(T data)
        {
            // Serializes any value as UTF-8 JSON with the application/json content type.
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Returns OK once the client holds a current access token. It returns 403 when no token is
        /// stored, or the refresh call's status when refreshing fails, in which case the client is
        /// left untouched. Expiry is checked against local DateTime.Now, so a token expiring at
        /// 10:00 that is used at 10:05 is refreshed first.
        /// </summary>
        private async Task<HttpStatusCode> ConfigureToken()
        {
            var token = _tokenRepository.GetToken();
            if (token is null) // No token
            {
                return HttpStatusCode.Forbidden;
            }
            if (token.ExpireDate <= DateTime.Now) // Token is expired
            {
                HttpResponseMessage refreshTokenResponse = await RefreshDeviceToken(token);
                if(refreshTokenResponse.StatusCode == HttpStatusCode.OK) // if we can refresh the token
                {
                    // The new token is saved before it is used. Its refresh token is also copied
                    // to the stored device token, so both records hold the latest one.
                    PairedDeviceDTO pairedDevice = await refreshTokenResponse.ReadAs<PairedDeviceDTO>();
                    token = pairedDevice.TokenDTO;
                    _tokenRepository.SaveToken(token);
                    var deviceToken = _tokenRepository.GetDeviceToken();
                    //Update refresh token
                    deviceToken.RefreshToken = token.RefreshToken;
                    _tokenRepository.SaveDeviceToken(deviceToken);
                }
                else
                {
                    return refreshTokenResponse.StatusCode;
                }
            }
            // then we configure the token in the HTTP client
            _konnectorRestClient.SetAccessToken(token.AccessToken);
            return HttpStatusCode.OK;
        }

        public async Task<HttpResponseMessage> UnpairDevice(int deviceTokenId, int shopId)
        {
            var responseErrorToken = await ConfigureToken();
            if (responseErrorToken == HttpStatusCode.OK)
            {
                try
                {
                    return await _konnectorRestClient.Client.DeleteAsync($"api/pairs/devices/{deviceTokenId}/shops/{shopId}");
                }
                catch (Exception exc)
                {
                    throw new ArgumentException($"Failed to unpair smartphone {deviceTokenId} for shop {shopId}", exc);
                }
            }
            else
            {
                return new HttpResponseMessage(responseErrorToken);
            }
        }

        /// <summary>
        /// Returns null when no device token is stored or when the server lists no shops; otherwise
        /// it returns the fetched or stored shops.
        /// </summary>
        public async Task<IEnumerable<Shop>> UpdateShops()
        {
            try
            {
                var deviceToken = _tokenRepository.GetDeviceToken();
                if (deviceToken == null)
                {
                    return null;
                }
                var shopsResponse = await GetShops(deviceToken.Id, SettingsWrapper.BrandCodesAuthorized.ToList());
                if (shopsResponse.IsSuccessStatusCode)
                {
                    var shopsDTO = await shopsResponse.ReadAs<List<SearchGuidResultDTO>>();
                    // Null entries are dropped and the rest are sorted by master id, then brand
                    // code, so (2,B), (1,C), (2,A) becomes (1,C), (2,A), (2,B). A null master id
                    // sorts first.
                    var shops = shopsDTO.Where(s => s != null)
                        .Select(s => s.ToShop())
                        .OrderBy(s => s.ShopMasterId)
                        .ThenBy(s => s.Brand.Code);

                    // shops is a deferred query, so Count, Update and the caller each rerun the
                    // filter, mapping and sort over shopsDTO.
                    if (shops != null && shops.Count() == 0)
                    {
                        // Reset tokens and notify user to pair again device
                        _tokenRepository.ClearAllTokens();
                        return null;
                    }

                    await _shopRepository.Update(shops);
                    return shops;
                }

                // In case we are offline and have our token
                return _shopRepository.GetShops();
            }
            catch (Exception)
            {
                // Any exception also returns the stored list, whether it is a network failure, a
                // JSON error or the ArgumentException from GetShops. The same list is returned
                // when the call answers with a failure status, including a token failure.
                return _shopRepository.GetShops();
            }
        }
    }
}
