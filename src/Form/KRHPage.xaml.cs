/*
 * Provides the KRH variant of a domain-list page on top of KRPage, with rows built as
 * KRHDomainItemPanel. InitView passes this page's XAML-named controls, including a check-state
 * image, into the base class properties. It also wires the loading-media and confirm handlers,
 * builds the normal and anti-hijack lists, and subscribes to MainLogic's ping-finished event.
 * Page-number changes are overridden to do nothing, and an inner message box close handler defers
 * to the base CancelMessageBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlriRia.Form
{
    public partial class KRHPage : KRPage
    {
        public KRHPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a fresh KRHDomainItemPanel, whose Refresh draws the latency bar and hijack
        /// marker.
        /// </summary>
        protected override DomainItemPanel CreateDomainItemPanel()
        {
            return new KRHDomainItemPanel();
        }

        public override void InitView(MainWindow mainWindow)
        {
            ParentWindow = mainWindow;
            BaseNormalDomainNameListGrid = DomainItemListPageNormal;
            BaseAntiHijackDomainNameListGrid = DomainItemListPageAntiHijack;
            BaseValidateDomainNameTextBox = tbxValidateDomainName;
            BaseValidateDomainNamePlaceHolderTextBlock = tbxValidateDomainNamePlaceHolder;
            // Unlike the KRG page, this page also hands its check-state image to the base class.
            BaseCheckStateImage = imgCheckState;

            BaseMediaLoading = mediaLoading;
            BaseMediaLoading.MediaEnded += MediaLoading_MediaEnded;

            BaseConfirmMessageBoxBorder = ConfirmMessageBox;
            BaseConfirmMessageBoxIcon = ConfirmMessageBoxIcon;
            BaseConfirmMessageBoxMessage = ConfirmMessageBoxMessage;
            BaseConfirmMessageBoxConfirmButton = ConfirmMessageBoxButton;
            BaseConfirmMessageBoxConfirmButton.Click += MessageBoxConfirmButton_Click;

            BaseInnerMessageBox = InnerMessageBox;
            BaseInnerMessageBoxIcon = InnerMessageBoxIcon;
            BaseInnerMessageBoxMessage = InnerMessageBoxMessage;

            CreateConnectionList(DomainItemListPageNormal);
            CreateConnectionList(DomainItemListPageAntiHijack);

            // This subscribes to the shared singleton once per InitView call, after both lists
            // exist.
            MainLogic.Instance.OnPingDomainFinishEventHandler += MainLogic_OnPingDomainFinishEventHandler;
        }

        /// <summary>
        /// Overrides the base reaction with an empty body, so a page-number change triggers no work
        /// here.
        /// </summary>
        protected override void OnBothPageNumberChange(int page)
        {
        }

        /// <summary>
        /// Closing the inner message box is left entirely to the base CancelMessageBox.
        /// </summary>
        private void InnerMessageBoxCloseButton_Click(object sender, RoutedEventArgs e)
        {
            CancelMessageBox();
        }
    }
}
