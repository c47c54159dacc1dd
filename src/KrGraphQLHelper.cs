/*
 * Probes a domain by posting a fixed GraphQL query and timing the call. The reply is then
 * classified into a PingResult, and success or failure is reported. Transport errors are stored in
 * the result instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriRia {
    public static class KrGraphQLHelper {
        public static string DomainNameToEndPoint(string domainName) {
            return $"https://{domainName}/APIV2/GraphQL";
        }

        /// <summary>
        /// 测试网络延迟
        /// </summary>
        /// <param name="name"></param>
        /// <param name="domainName"></param>
        /// <returns></returns>
        public static async Task<PingResult> Ping(string name, string domainName) {
            var endPoint = DomainNameToEndPoint(domainName);
            // 发送Http请求
            var request = new { operationName = (string)null, query = "{ Ping }", variables = new { } };
            // The anonymous object serializes to {"operationName":null,"query":"{ Ping
            // }","variables":{}}.
            string requestJson = JsonSerializer.Serialize(request);
            var pingResult = new PingResult() { Name = name, DomainName = domainName };
            var sw = new Stopwatch();
            try {
                // Wall-clock ticks are stored as StartTime, which SortValue uses to order Warning
                // results; the stopwatch supplies the elapsed milliseconds.
                pingResult.StartTime = DateTime.Now.Ticks;
                sw.Start();
                pingResult.PostResult = await WebHelper.PostJsonAsync(endPoint, requestJson, 5, true);
            }
            catch (Exception e) {
                pingResult.Exception = e;
                Logger.Error("Ping {0} Post Error: {1}", endPoint, e.Message);
            }
            finally {
                sw.Stop();
                // Set in finally so that ElapsedTime is recorded even when the post throws.
                pingResult.ElapsedTime = sw.ElapsedMilliseconds;
            }

            // Success needs a completed post, status 200 and a body whose data.Ping is exactly
            // "PONG". A 200 without a data object is given an access-restricted message, and any
            // other Ping value leaves Success false.
            if (pingResult.PostResult != null && pingResult.PostResult.Complete) {
                if (pingResult.PostResult.ResponseMessage?.StatusCode == HttpStatusCode.OK) {
                    var content = await pingResult.PostResult.ResponseMessage!.Content.ReadAsStringAsync();
                    try {
                        var reply = JsonSerializer.Deserialize<PingReply>(content);
                        if (reply.data == null) {
                            Logger.Error("Ping {0} Result Format Error Content => {1}", endPoint, content);
                            pingResult.PostResult.ErrorMessage = "访问受限";
                        } else if (reply.data.Ping == "PONG") {
                            pingResult.Success = true;
                            Logger.Info("Ping {0} cost {1}ms", endPoint, pingResult.ElapsedTime);
                            ReportAgent.PingSuccess(pingResult.DomainName, pingResult.ElapsedTime);
                        }
                    }
                    catch (Exception e) {
                        // A body that cannot be parsed as JSON is logged and leaves Success false.
                        Logger.Error("Ping {0} Result Error: {1}", endPoint, e.Message);
                    }
                }
            }

            // Only completed non-200 responses are reported, with both the numeric and the named
            // status; a post that threw has no completed response and was only logged above.
            if (pingResult.PostResult != null && pingResult.PostResult.Complete) {
                if (pingResult.PostResult.ResponseMessage?.StatusCode != HttpStatusCode.OK) {
                    try {
                        ReportAgent.PingError(domainName, (int)pingResult.StatusCode,
                            Convert.ToString(pingResult.StatusCode));
                    }
                    catch (Exception e) {
                        Logger.Error("Ping {0} Result Error: {1}", endPoint, e.Message);
                    }
                }
            }

            return pingResult;
        }
    }
}
