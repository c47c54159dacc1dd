/*
 * Posts JSON over HTTP(S) with a time limit. A post that gets an answer, whatever its status,
 * comes back complete with the response; a post that gets none throws to the caller.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlriRia {
    public class HttpPostResult {
        /// <summary>
        /// True once a response has arrived.
        /// </summary>
        public bool Complete;

        public HttpResponseMessage ResponseMessage;

        /// <summary>
        /// A message for the user set by whoever reads the response, such as 访问受限.
        /// </summary>
        public string ErrorMessage;
    }

    public static class WebHelper {
        private static readonly HttpClient s_client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// closeConnection asks the server to close the connection after answering, so a timed
        /// probe such as a ping pays for its own connection and leaves none pooled for the next.
        /// </summary>
        public static async Task<HttpPostResult> PostJsonAsync(string url, string json, int timeoutSeconds, bool closeConnection) {
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
            using (var request = new HttpRequestMessage(HttpMethod.Post, url)) {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                request.Headers.ConnectionClose = closeConnection;
                var response = await s_client.SendAsync(request, timeout.Token);
                return new HttpPostResult() { Complete = true, ResponseMessage = response };
            }
        }
    }
}
