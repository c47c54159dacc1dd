using System;
using System.Linq;
using System.Windows;
using AlriRia.Form;

namespace AlriRia
{
    /// <summary>
    /// Hosts the page named by the first command-line argument (KRD, KRE, KRF, KRG or KRH; KRG
    /// when there is none) and loads the entry file into it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly KRPage page;

        public MainWindow()
        {
            InitializeComponent();
            Title = AppVars.AppTitle;
            var args = Environment.GetCommandLineArgs();
            page = (args.Length > 1 ? args[1] : string.Empty) switch
            {
                "KRD" => new KRDPage(),
                "KRE" => new KREPage(),
                "KRF" => new KRFPage(),
                "KRH" => new KRHPage(),
                _ => new KRGPage(),
            };
            page.InitView(this);
            // Confirming the failure message tries the load again.
            page.MessageBoxConfirmEvent += LoadEntryFile;
            PageFrame.Content = page;
            LoadEntryFile();
        }

        /// <summary>
        /// Runs on the UI thread, so the pings started here raise their results on it too.
        /// </summary>
        private async void LoadEntryFile()
        {
            page.ShowLoading();
            var loaded = await MainLogic.Instance.LoadEntryFile();
            page.HideLoading();
            if (!loaded)
            {
                page.PopMessageBox("无法读取入口文件，请确认网络后重试");
                return;
            }
            Title = AppVars.AppTitle;
            OSHelper.RefreshHosts(MainLogic.Instance.EntryFile.data.domain_list
                .Where(domainItem => !string.IsNullOrEmpty(domainItem.binding)).DistinctBy(domainItem => domainItem.domain_name)
                .ToDictionary(domainItem => domainItem.domain_name));
            MainLogic.Instance.StartPing();
        }
    }
}
