/*
 * Runs KonnectorRestService against BackOffice, an HttpMessageHandler that answers in process and
 * records every request. Tokens are kept by a TokenRepository over MemoryStorageRepository.
 * Service builds one such set, with the token and shop repositories sharing one storage, and
 * returns the token repository and the handler so a test can seed tokens and inspect what was
 * sent. The tests cover a call made with no token, token saving and clearing against a slow store,
 * and the refresh of an expired token ahead of the real request.
 */
using System.Net;
using Newtonsoft.Json;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services.Konnector;
using SellOutApp.Core.Services.Konnector.DTO;
using Xunit;

namespace SellOutApp.Tests.Core
{
    public class KonnectorRestServiceTests
    {
        /// <summary>Answers the refresh with a new token and everything else with 200, recording each request.</summary>
        class BackOffice : HttpMessageHandler
        {
            /// <summary>
            /// Requests are appended in the order they arrive, so a test can index them: the
            /// refresh is at 0 and the call it guarded is at 1.
            /// </summary>
            public readonly List<(string Path, string Authorization, string Body)> Requests = new();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The body is read before recording so a test can see what was posted, such as the
                // refresh token sent as the JSON string "\"r1\"".
                var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
                Requests.Add((request.RequestUri.AbsolutePath, request.Headers.Authorization?.ToString(), body));
                // Only the refresh path gets a real payload: a PairedDeviceDTO whose token is
                // "new", with refresh token "r2", expiring an hour from now. Any other path gets
                // an empty JSON object with status 200.
                var answer = request.RequestUri.AbsolutePath == "/api/token/device/refresh"
                    ? JsonConvert.SerializeObject(new PairedDeviceDTO
                    {
                        TokenDTO = new TokenDTO { AccessToken = "new", RefreshToken = "r2", ExpireDate = DateTime.Now.AddHours(1) },
                    })
                    : "{}";
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer) };
            }
        }

        static (KonnectorRestService, TokenRepository, BackOffice) Service()
        {
            var storage = new MemoryStorageRepository();
            var tokens = new TokenRepository(storage);
            var backOffice = new BackOffice();
            // The handler answers every request itself, so the loopback BaseAddress only gives
            // relative paths a base and no connection is made.
            var client = new KonnectorRestClient { Client = new HttpClient(backOffice) { BaseAddress = new Uri("http://127.0.0.1:5000/") } };
            return (new KonnectorRestService(client, tokens, new ShopRepository(storage)), tokens, backOffice);
        }

        [Fact]
        public async Task Without_a_token_the_call_answers_Forbidden_without_sending()
        {
            var (service, _, backOffice) = Service();

            var response = await service.GetProductPicture("L1234567A");

            // The handler never answers Forbidden, so this status comes from the service. The
            // empty Requests list shows the service gave up before sending anything.
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Empty(backOffice.Requests);
        }

        [Fact]
        public void Tokens_are_saved_and_cleared_when_the_call_returns()
        {
            // Each write takes 50 ms. The asserts read through the same repository right after
            // SaveToken, SaveDeviceToken and ClearAllTokens return, so they pass only if those
            // values are visible by then.
            var tokens = new TokenRepository(new MemoryStorageRepository { WriteDelay = 50 });

            tokens.SaveToken(new TokenDTO { AccessToken = "old" });
            tokens.SaveDeviceToken(new DeviceTokenDTO { Id = 7 });
            Assert.Equal(("old", 7), (tokens.GetToken()?.AccessToken, tokens.GetDeviceToken()?.Id));

            tokens.ClearAllTokens();
            Assert.Equal((null, null), (tokens.GetToken(), tokens.GetDeviceToken()));
        }

        [Fact]
        public async Task An_expired_token_is_refreshed_stored_and_sent_as_bearer()
        {
            var (service, tokens, backOffice) = Service();
            // An ExpireDate one minute in the past makes the stored token expired, so the picture
            // call has to refresh it first, using refresh token "r1".
            tokens.SaveToken(new TokenDTO { AccessToken = "old", RefreshToken = "r1", ExpireDate = DateTime.Now.AddMinutes(-1) });
            tokens.SaveDeviceToken(new DeviceTokenDTO { Id = 7, RefreshToken = "r1" });

            var response = await service.GetProductPicture("L1234567A");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(("/api/token/device/refresh", "\"r1\""), (backOffice.Requests[0].Path, backOffice.Requests[0].Body));
            // The picture request carries the refreshed access token, with the scheme written in
            // lower case as "bearer".
            Assert.Equal(("/api/products/L1234567A/picture", "bearer new"), (backOffice.Requests[1].Path, backOffice.Requests[1].Authorization));
            Assert.Equal("new", tokens.GetToken().AccessToken);
            // After the refresh, the access token is stored in the token and the new refresh token
            // "r2" is stored in the device token.
            Assert.Equal("r2", tokens.GetDeviceToken().RefreshToken);
        }
    }
}
