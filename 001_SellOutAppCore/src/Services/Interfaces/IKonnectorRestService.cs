/*
 * Declares the asynchronous REST operations for device tokens, sell-out transactions, shop lists,
 * device unpairing, warranty lookup and product pictures. Most calls return the raw
 * HttpResponseMessage, so the caller must check the status and parse the body, while UpdateShops
 * and GetWarrantyInfo return typed results.
 */
using SellOutApp.Core.Model;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.WarrantyCheck;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SellOutApp.Core.Services.Interfaces
{
    public interface IKonnectorRestService
    {
        Task<HttpResponseMessage> AquireDeviceToken(AcquireDeviceTokenDTO acquireDeviceToken);

        Task<HttpResponseMessage> RefreshDeviceToken(TokenDTO previousToken);
        
        Task<HttpResponseMessage> ManageSellout(TransactionalDataDTO transactionalData);
        
        Task<HttpResponseMessage> GetShops(int deviceTokenId, List<string> brandCodes);
        
        Task<IEnumerable<Shop>> UpdateShops();
        
        Task<HttpResponseMessage> UnpairDevice(int deviceTokenId, int shopId);
        
        Task<GenericWarrantyDto> GetWarrantyInfo(string brandCode, string id);
        
        Task<HttpResponseMessage> GetProductPicture(string reference);
    }
}
