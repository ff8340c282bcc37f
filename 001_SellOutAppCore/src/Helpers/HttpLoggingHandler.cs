using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SellOutApp.Core.Helpers
{
    /// <summary>
    /// Traces each request and its response (method, address, status, bodies) before passing
    /// them on. The inner handler is a new HttpClientHandler unless one is given.
    /// </summary>
    public class HttpLoggingHandler : DelegatingHandler
    {
        public HttpLoggingHandler(HttpMessageHandler innerHandler = null)
            : base(innerHandler ?? new HttpClientHandler())
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var id = System.Guid.NewGuid().ToString("N").Substring(0, 8);
            Trace.WriteLine($"[{id}] Request: {request.Method} {request.RequestUri}");
            if (request.Content != null)
            {
                Trace.WriteLine($"[{id}] Request body: {await request.Content.ReadAsStringAsync()}");
            }

            var stopwatch = Stopwatch.StartNew();
            var response = await base.SendAsync(request, cancellationToken);
            stopwatch.Stop();

            Trace.WriteLine($"[{id}] Response: {(int)response.StatusCode} {response.ReasonPhrase} in {stopwatch.ElapsedMilliseconds}ms");
            if (response.Content != null)
            {
                // Reading buffers the body, so the caller can still read it.
                var body = await response.Content.ReadAsStringAsync();
                Trace.WriteLine($"[{id}] Response body: {(body.Length > 2000 ? body.Substring(0, 2000) + "..." : body)}");
            }

            return response;
        }
    }
}
