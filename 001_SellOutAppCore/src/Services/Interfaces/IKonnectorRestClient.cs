using System.Net.Http;

namespace SellOutApp.Core.Services.Interfaces
{
    /// <summary>
    /// The HTTP client for the Konnector API, with its bearer token.
    /// </summary>
    public interface IKonnectorRestClient
    {
        HttpClient Client { get; set; }

        /// <summary>
        /// Every later request of Client carries this bearer token.
        /// </summary>
        void SetAccessToken(string token);
    }
}
