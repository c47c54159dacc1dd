/*
 * Shapes the cloud entry document for System.Text.Json, with lowercase property names matching the
 * JSON keys. Each domain entry raises change notifications so bound views refresh when its fields
 * are reassigned. Its tags drive the anti-hijack flag, which is shown as 是 or 否.
 */
using System;
using System.Text.Json.Serialization;

namespace AlriRia {
    /// <summary>
    /// 云端入口文件
    /// </summary>
    public class EntryFile {
        public string platform { get; set; }

        public BooterConfig booter { get; set; }

        public UpdaterConfig updater { get; set; }

        public DataConfig data { get; set; }

        public class BooterConfig {
            public string version { get; set; }

            public string patch_file { get; set; }

            public string patch_file_x86 { get; set; }

            public string patch_file_x64 { get; set; }
        }

        public class UpdaterConfig {
            public string version { get; set; }

            public string patch_file { get; set; }

            public string patch_file_x86 { get; set; }

            public string patch_file_x64 { get; set; }
        }

        public class DataConfig {
            public string version { get; set; }

            public string[] check_list { get; set; }

            public DomainNameConfig[] domain_list { get; set; }

            /// <summary>
            /// The string setters compare before notifying, so assigning an equal value raises no
            /// notification.
            /// </summary>
            public class DomainNameConfig : NotifyPropertyTrait {
                private string _name = string.Empty;

                public string name { get => _name; set { if (value != _name) { _name = value; onPropertyChanged(nameof(name)); } } }

                private string _domain_name = string.Empty;

                public string domain_name { get => _domain_name; set { if (value != _domain_name) { _domain_name = value; onPropertyChanged(nameof(domain_name)); } } }

                private string[] _tag = new string[0];

                /// <summary>
                /// Setting tag notifies HijackOnOff rather than tag, because the displayed flag is
                /// derived from it. It notifies even when the same array is assigned again.
                /// </summary>
                public string[] tag { get => _tag; set { _tag = value; onPropertyChanged(nameof(HijackOnOff)); } }

                private string _binding = string.Empty;

                public string binding { get => _binding; set { if (_binding != value) { _binding = value; onPropertyChanged(nameof(binding)); } } }

                /// <summary>
                /// True only when some tag equals "anti-hijack" exactly (case-sensitive); a null or
                /// empty tag array gives false.
                /// </summary>
                public bool IsHijack() {
                    if (tag != null)
                        return Array.Exists(tag, element => element == "anti-hijack");
                    return false;
                }

                /// <summary>
                /// Excluded from serialization because it is derived from tag. It returns "是" in
                /// exactly the cases where IsHijack is true and "否" otherwise.
                /// </summary>
                [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
                public string HijackOnOff {
                    get {
                        if (tag == null || !Array.Exists(tag, element => element == "anti-hijack")) return "否";
                        return "是";
                    }
                }
            }
        }
    }
}
