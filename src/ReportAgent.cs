/*
 * Writes log lines through Logger.AddLog under the tag of their level, and posts ping outcomes to
 * the report server as small JSON reports. The report address is the encrypted one unless the
 * ALRIRIA_REPORT_URL setting gives another. A report is sent in the background and never throws
 * into the ping; a failed report is logged.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriRia {
    public static class ReportAgent {
        public const string ReportUrlSetting = "ALRIRIA_REPORT_URL";

        public static void Info(string format, params object[] param) {
            Logger.AddLog(Logger.TAG_INFO, format, param);
        }

        public static void Notice(string format, params object[] param) {
            Logger.AddLog(Logger.TAG_NOTICE, format, param);
        }

        public static void Warn(string format, params object[] param) {
            Logger.AddLog(Logger.TAG_WARN, format, param);
        }

        public static void Error(string format, params object[] param) {
            Logger.AddLog(Logger.TAG_ERROR, format, param);
        }

        public static void PingSuccess(string domainName, long elapsedMs) {
            _ = Report(new { type = "ping_success", platform = AppVars.Platform, version = AppVars.AppVersion, domain = domainName, elapsed = elapsedMs });
        }

        public static void PingError(string domainName, int statusCode, string statusName) {
            _ = Report(new { type = "ping_error", platform = AppVars.Platform, version = AppVars.AppVersion, domain = domainName, status_code = statusCode, status_name = statusName });
        }

        private static async Task Report(object report) {
            try {
                var url = Environment.GetEnvironmentVariable(ReportUrlSetting);
                if (string.IsNullOrEmpty(url)) {
                    url = AppVars.DecryptedReportUrl;
                }

                var result = await WebHelper.PostJsonAsync(url, JsonSerializer.Serialize(report), 5, false);
                if (!result.ResponseMessage.IsSuccessStatusCode) {
                    Logger.Error("Report Error: {0}", (int)result.ResponseMessage.StatusCode);
                }
            }
            catch (Exception e) {
                Logger.Error("Report Error: {0}", e.Message);
            }
        }
    }
}
