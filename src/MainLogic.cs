/*
 * The launcher's core: loads the entry file from cloud storage, pings every domain it lists and
 * hands each result to the pages, and checks a domain against the entry file. The storage domains
 * are the encrypted ones unless the ALRIRIA_STORAGE_DOMAINS setting gives others, as
 * host[:port] entries separated by commas.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriRia {
    public class MainLogic {
        public const string StorageDomainsSetting = "ALRIRIA_STORAGE_DOMAINS";

        public static MainLogic Instance { get; } = new MainLogic();

        private static readonly HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        public EntryFile EntryFile { get; private set; }

        public event PingTask.OnPingFinish OnPingDomainFinishEventHandler;

        private MainLogic() {
        }

        /// <summary>
        /// The storage domain at index, or an empty string past the last one.
        /// </summary>
        private static string StorageDomainName(int index) {
            var setting = Environment.GetEnvironmentVariable(StorageDomainsSetting);
            if (string.IsNullOrEmpty(setting)) {
                return AppVars.DecryptedDomainName(index);
            }

            var domains = setting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return index < domains.Length ? domains[index] : string.Empty;
        }

        /// <summary>
        /// Tries the storage domains in order and keeps the first entry file that loads; a domain
        /// that fails to decrypt or to answer is logged and the next one is tried. Returns false
        /// when none gives an entry file.
        /// </summary>
        public async Task<bool> LoadEntryFile() {
            for (var index = 0; ; index++) {
                string domainName;
                try {
                    domainName = StorageDomainName(index);
                }
                catch (Exception e) {
                    Logger.Error("Storage Domain {0} Error: {1}", index, e.Message);
                    continue;
                }

                if (string.IsNullOrEmpty(domainName)) {
                    return false;
                }

                var url = $"https://{domainName}/{AppVars.Platform}.json";
                try {
                    var entryFile = JsonSerializer.Deserialize<EntryFile>(await s_client.GetStringAsync(url));
                    AppVars.DataVersion = entryFile.data.version;
                    EntryFile = entryFile;
                    Logger.Info("Entry File {0} version {1}", url, AppVars.DataVersion);
                    return true;
                }
                catch (Exception e) {
                    Logger.Error("Entry File {0} Error: {1}", url, e.Message);
                }
            }
        }

        /// <summary>
        /// Pings every listed domain; each result is raised through OnPingDomainFinishEventHandler
        /// on the caller's synchronization context.
        /// </summary>
        public void StartPing() {
            foreach (var domainItem in EntryFile.data.domain_list) {
                var pingTask = new PingTask() { Name = domainItem.name, DomainName = domainItem.domain_name, DomainItem = domainItem };
                pingTask.OnFinishHandler += result => OnPingDomainFinishEventHandler?.Invoke(result);
                pingTask.Start();
            }
        }

        /// <summary>
        /// True when host is on the entry file's check list or is a listed domain; false before
        /// an entry file is loaded.
        /// </summary>
        public bool IsDomainNameValid(string host) {
            var data = EntryFile?.data;
            if (data == null) {
                return false;
            }

            return (data.check_list?.Contains(host) ?? false) ||
                   (data.domain_list?.Any(domainItem => domainItem.domain_name == host) ?? false);
        }
    }
}
