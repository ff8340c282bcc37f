/*
 * Creates and holds the HttpClient used for calls to the Konnector REST service. The client is
 * built lazily on first access to Client, with a 300-second timeout, a JSON Accept header,
 * no-cache headers and a base address taken from BASE_URL. SetAccessToken stores a bearer token in
 * the shared default headers, and HasAuthenticationHeader reads that same header back.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services.Interfaces;

namespace SellOutApp.Core.Services.Konnector
{
    public class KonnectorRestClient : IKonnectorRestClient
    {
        private HttpClient _client;

        public int MaxRetryCount { get; } = 3;

        /// <summary>
        /// Null lets the settings choose between dev, qual and production. True forces the dev URL
        /// and false forces the production URL, so the qual URL can only be chosen while this is
        /// null.
        /// </summary>
        public static bool? ForceDev { get; set; }

        public static string BASE_URL
        {
            get
            {
                // IsDev is checked before IsQual, so when both flags are set the dev URL is used.
                if (!ForceDev.HasValue)
                return SettingsWrapper.IsDev ? SettingsWrapper.KonnectorDevBaseUrl
                          : SettingsWrapper.IsQual ? SettingsWrapper.KonnectorQualBaseUrl
                          : SettingsWrapper.KonnectorBaseUrl;
                else
                    return ForceDev.Value ? SettingsWrapper.KonnectorDevBaseUrl : SettingsWrapper.KonnectorBaseUrl;
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive against the exact scheme that
        /// SetAccessToken writes. A header set elsewhere with the scheme "Bearer" reports false.
        /// </summary>
        public bool HasAuthenticationHeader => Client.DefaultRequestHeaders.Authorization?.Scheme == "bearer";

        public HttpClient Client
        {
            get
            {
                // BASE_URL is read only when the client is created, so a later change to ForceDev
                // or to the settings leaves an existing client on its old address. A client
                // assigned through the setter gets none of the headers set in CreateClient.
                return _client ?? (_client = CreateClient(TimeSpan.FromSeconds(300)));
            }
            set
            {
                _client = value;
            }
        }

        private static HttpClient CreateClient(TimeSpan timeout)
        {
            var client = new HttpClient(new HttpLoggingHandler(null));
            client.Timeout = timeout;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("User-Agent", "WarrantyCardClient");
            client.DefaultRequestHeaders.Add("Pragma", "no-cache");
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
            {
                NoCache = true,
                NoStore = true,
                MustRevalidate = true
            };
            client.BaseAddress = new Uri(BASE_URL);
            return client;
        }

        public void SetAccessToken(string token)
        {
            // This replaces any earlier Authorization header on the shared client, so every later
            // request sent through Client carries this token.
            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
        }
    }
}
