using System;
using System.Net.Http;
using System.Net.Http.Headers;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services.Interfaces;

namespace SellOutApp.Core.Services
{

    /// <summary>
    /// Builds the single HttpClient used for backend calls, created lazily on first access.
    /// </summary>
    public class RmisRestClient : IRmisRestClient
    {
        /// <summary>
        /// Gets the base URL from the settings
        /// </summary>
        private static string BASE_URL
        {
            get
            {
                return SettingsWrapper.BaseUrl;
            }
        }

        /// <summary>
        /// The maximum number of retry attempts
        /// </summary>
        public int MaxRetryCount => 3;

        /// <summary>
        /// Gets or sets the main HTTP client
        /// </summary>
        /// <value>The client.</value>
        private HttpClient _client;
        public HttpClient Client
        {
            get
            {
                // Created on first use with a 30 second timeout; the base address is read from
                // settings at that moment, so later settings changes do not affect an existing
                // client.
                return _client ?? (_client = CreateClient(TimeSpan.FromSeconds(30)));
            }
            set
            {
                _client = value;
            }
        }

        /// <summary>
        /// Creates the HTTP client.
        /// </summary>
        /// <returns>The client.</returns>
        /// <param name="timeout">Timeout.</param>
        static HttpClient CreateClient(TimeSpan timeout)
        {
            var client = new HttpClient(new HttpLoggingHandler());
            client.Timeout = timeout;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
            client.DefaultRequestHeaders.Add("User-Agent", "WarrantyCardClient");
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue()
            {
                NoCache = true,
                NoStore = true,
                MustRevalidate = true
            };
            client.DefaultRequestHeaders.Add("Pragma", "no-cache");
            client.BaseAddress = new Uri(BASE_URL);
            return client;
        }
    }
}
