/*
 * Pairs an HTTP status code with the raw response body as a string.
 */
using System.Net;

namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class WarrantyInfoResponseDTO
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Content { get; set; }
    }
}
