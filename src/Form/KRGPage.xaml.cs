/*
 * Supplies the KRG variant of a domain-list page on top of KRPage. It overrides the panel factory
 * so that rows are built as KRGDomainItemPanel. InitView hands this page's XAML-named controls to
 * the base class properties and hooks the loading-media and confirm-button handlers. It then
 * builds the normal and anti-hijack connection lists and subscribes to the shared MainLogic
 * ping-finished event.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlriRia.Form
{
    public partial class KRGPage : KRPage
    {
        public KRGPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call returns a new KRGDomainItemPanel instance, so no panel is shared between
        /// callers.
        /// </summary>
        protected override DomainItemPanel CreateDomainItemPanel()
        {
            return new KRGDomainItemPanel();
        }

        public override void InitView(MainWindow mainWindow)
        {
            ParentWindow = mainWindow;
            // Every Base* property is assigned before CreateConnectionList runs below.
            BaseNormalDomainNameListGrid = DomainItemListPageNormal;
            BaseAntiHijackDomainNameListGrid = DomainItemListPageAntiHijack;
            BaseValidateDomainNameTextBox = tbxValidateDomainName;
            BaseValidateDomainNamePlaceHolderTextBlock = tbxValidateDomainNamePlaceHolder;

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

            // MainLogic.Instance is a process-wide singleton, so this page now receives ping
            // results raised for any caller.
            MainLogic.Instance.OnPingDomainFinishEventHandler += MainLogic_OnPingDomainFinishEventHandler;
        }
    }
}
