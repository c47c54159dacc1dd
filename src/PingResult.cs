/*
 * Holds one endpoint probe's outcome and derives a status, a speed band and a sort key from it. A
 * Success flag set by the probe takes precedence; otherwise the HTTP status decides between
 * warning and error.
 */
using System;
using System.Net;

namespace AlriRia {
    public class PingResult {
        public enum PingStatus {
            None,
            Normal,
            Warning,
            Error
        }

        public enum PingSpeed {
            None = 0,
            Slow = 1,
            Normal = 2,
            Fast = 3
        }

        /// <summary>
        /// Thresholds in milliseconds compared against ElapsedTime: 300 ms is Fast, 450 ms is
        /// Normal and 701 ms is Slow.
        /// </summary>
        public const long SPEED_FAST = 300; // <=300
        public const long SPEED_NORMAL = 700; // <=700 >300 
        public const long SPEED_SLOW = long.MaxValue; // >700 

        public string Name;

        public string DomainName;

        public EntryFile.DataConfig.DomainNameConfig DomainItem;

        public long StartTime;

        public long ElapsedTime;

        public HttpPostResult PostResult;


        public bool Success;

        public Exception Exception;

        /// <summary>
        /// When there is no response this yields default(HttpStatusCode), which is 0.
        /// </summary>
        public HttpStatusCode StatusCode => PostResult?.ResponseMessage?.StatusCode ?? default(HttpStatusCode);

        public PingStatus Status {
            get {
                if (Success) return PingStatus.Normal;
                // No response, or an OK response whose body was not an accepted PONG, counts as
                // Error; any other returned status counts as Warning.
                if (StatusCode == default(HttpStatusCode) || StatusCode == HttpStatusCode.OK) return PingStatus.Error;
                return PingStatus.Warning;
            }
        }

        public PingSpeed Speed {
            get {
                if (Status != PingStatus.Normal) return PingSpeed.None;
                if (ElapsedTime <= SPEED_FAST) return PingSpeed.Fast;
                if (ElapsedTime <= SPEED_NORMAL) return PingSpeed.Normal;
                return PingSpeed.Slow;
            }
        }

        /// <summary>
        /// Lower values sort first. Normal results sort by elapsed milliseconds and Warning results
        /// by start ticks, which far exceed any elapsed milliseconds and so follow every Normal
        /// result. Error results sort last at long.MaxValue.
        /// </summary>
        public long SortValue {
            get {
                var sortValue = SPEED_SLOW;
                switch (Status) {
                    case PingStatus.Normal:
                        sortValue = ElapsedTime;
                        break;
                    case PingStatus.Warning:
                        sortValue = StartTime;
                        break;
                    case PingStatus.Error:
                        sortValue = SPEED_SLOW;
                        break;
                }

                return sortValue;
            }
        }

        /// <summary>
        /// Copies only the timing and outcome fields; this instance keeps its own Name, DomainName,
        /// DomainItem and Exception.
        /// </summary>
        public void Update(PingResult pingResult) {
            StartTime = pingResult.StartTime;
            ElapsedTime = pingResult.ElapsedTime;
            PostResult = pingResult.PostResult;
            Success = pingResult.Success;
        }
    }
}
