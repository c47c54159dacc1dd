/*
 * Central static store of the app's identity, versions and encrypted endpoint strings. Version
 * values are read lazily and cached on first access. The report address and storage domains are
 * decrypted on demand through CryptHelper, using the embedded secret.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AlriRia {
    #region 常量扩展

    public static class AppVars {

        /// <summary>
        /// 程序平台标识
        /// </summary>
        public static string Platform => "krj";

        /// <summary>
        /// 程序名字
        /// </summary>
        public static string AppName => "恒盛启动器";

        public static string ExeName => "GardaVo.exe";

        /// <summary>
        /// null means not yet read; the getter fills it once and later reads return the cached
        /// string.
        /// </summary>
        private static string s_appVersion = null;

        /// <summary>
        /// 应用程序版本号
        /// </summary>
        public static string AppVersion {
            get {
                if (s_appVersion == null) { s_appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
                return s_appVersion;
            }
        }

        private static string s_updaterVersion = null;

        /// <summary>
        /// 资料版本号
        /// </summary>
        public static string DataVersion = "1.0.0.0";

        public static string UpdaterVersion {
            get {
                if (s_updaterVersion == null) {
                    var v = "0.0.0.0";
                    if (File.Exists("KRUpdater.exe")) {
                        try {
                            // FileVersion can be null for a file without a version resource; the
                            // cached field then stays null and the lookup runs again on the next
                            // read.
                            v = FileVersionInfo.GetVersionInfo("KRUpdater.exe").FileVersion;
                        }
                        catch (Exception) {
                        }
                    }

                    s_updaterVersion = v;
                }

                return s_updaterVersion;
            }
        }

        public static string AppTitle => $"{AppName} (V{AppVersion}) 资料:{DataVersion}";

        public static string ReportUrl = "ptvlnmjKCYNJ4T4JIjmpTfjgZWKd/uEqD3Te3WhrlpXoPY0BBzeEYmvf+AiASg4y";


        /// <summary>
        /// A new array is built on every access, so a caller cannot alter the list. Entries are
        /// Base64 ciphertext that DecryptedDomainName decrypts.
        /// </summary>
        public static string[] StorageDomainList => new[] {
            // 线上存储服务域名
            "78/I0Q+bFS9kCdp7M5OOV3v4/N5a4Pn6BUssTngFG4QCBh0EjnMQcvZjJ1Z41oag2omqStV6mkLsGOL89XXuNw==",
            // 备用域名
            "TbZRgyffJ+7UkB67ttvh0s6MAlDsSCUDySXNsi8gTV/zpK1uBJ/GKsUvSDxqrivQ"
        };

        /// <summary>
        /// 程序集名称
        /// </summary>
        public static string AssemblyName => Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// 应用程序密钥
        /// </summary>
        public static string SecretKey => Properties.Resources.Secret;

        /// <summary>
        /// Index 0 or 1 yields a decrypted domain and an index at or past the end returns an empty
        /// string instead of throwing; a negative index still throws from the array access.
        /// </summary>
        public static string DecryptedDomainName(int index) {
            if (index >= StorageDomainList.Length) {
                return string.Empty;
            }

            return CryptHelper.DecryptString(SecretKey, StorageDomainList[index]);
        }

        /// <summary>
        /// Decrypted again on every read; the result is not cached.
        /// </summary>
        public static string DecryptedReportUrl {
            get { return CryptHelper.DecryptString(SecretKey, ReportUrl); }
        }
    }

    #endregion
}
