/*
 * Runs one probe asynchronously, attaches its domain entry to the result and passes it to
 * subscribers.
 */
using System;

namespace AlriRia {
    public class PingTask {
        public string Name;

        public string DomainName;

        public EntryFile.DataConfig.DomainNameConfig DomainItem;

        public PingResult Result;

        public delegate void OnPingFinish(PingResult result);

        public event OnPingFinish OnFinishHandler;

        /// <summary>
        /// Because this is async void the caller cannot await it; exceptions thrown by subscribers
        /// are swallowed.
        /// </summary>
        public async void Start() {
            var result = await KrGraphQLHelper.Ping(Name, DomainName);
            result.DomainItem = DomainItem;
            try {
                OnFinishHandler?.Invoke(result);
            }
            catch (Exception) {
            }
        }
    }
}
