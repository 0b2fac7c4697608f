// Stand-in transport behind Unity's web requests: real HTTP, with STANDIN_SERVER in place of each URL's scheme and host (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal static class StandInHttp
    {
        private static readonly HttpClient s_client = new HttpClient();

        // A GET, or a POST when there is a body; the answer's bytes and an error (null on success).
        // No network here: without STANDIN_SERVER every request fails as an unreachable host would.
        internal static async Task<(byte[] body, string error)> Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string server = Environment.GetEnvironmentVariable("STANDIN_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return (new byte[0], "Cannot resolve destination host");
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri original))
            {
                return (new byte[0], "<url> malformed");
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post,
                new Uri(new Uri(server), original.PathAndQuery));
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
            {
                if (request.Content == null || !request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (request.Content != null && request.Content.Headers.ContentType == null)
            {
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            try
            {
                HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }
    }
}
