/*
 * Declares a holder for a settable HttpClient and a Refit interface whose attributes bind each
 * method to a relative GET or POST route, and Refit fills each {placeholder} from the parameter of
 * the same name.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.Services.Interfaces
{
    public interface IRmisRestClient
    {
        HttpClient Client { get; set; }
    }

    public interface IRmisRestService
    {
        [Get("/salesorgs/{salesorgCode}/product-pictures/{materialNumber}/sd")]
        Task<HttpResponseMessage> GetWatchImage(string salesorgCode, string materialNumber); 

        /// <summary>
        /// Neither pattern, brandCodes nor exact appears in the route, so Refit sends them as
        /// query-string values.
        /// </summary>
        [Get("/products/search")]
        Task<System.Collections.Generic.List<WatchData>> GetWatchDataByReference(string pattern, string brandCodes, bool exact = true);

        /// <summary>
        /// Refit serializes sellOutData as the request body and sends userId and rightsByPos in the
        /// query string.
        /// </summary>
        [Post("/sellouts")]
        Task<HttpResponseMessage> SendSellOutData([Body]SellOutData sellOutData, string userId, bool rightsByPos = true);
    }
}
