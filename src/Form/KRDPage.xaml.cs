/*
 * Binds this page's named XAML elements to the base page's slots, hooks the loading-media,
 * confirm-button and ping-finished events, and returns a KREDomainItemPanel from
 * CreateDomainItemPanel. InitView must run after the constructor, because InitializeComponent is
 * what creates the named elements it reads.
 */
using System.Windows.Controls;

namespace AlriRia.Form
{
    public partial class KRDPage
    {
        public KRDPage()
        {
            InitializeComponent();
        }

        protected override DomainItemPanel CreateDomainItemPanel() => new KREDomainItemPanel();

        /// <summary>
        /// Each call adds the MediaEnded, Click and ping-finish handlers again with +=, so calling
        /// InitView twice on one page runs each handler twice per event.
        /// </summary>
        public override void InitView(MainWindow mainWindow)
        {
            ParentWindow = mainWindow;

            BaseNormalDomainNameListGrid = DomainItemListPageNormal;
            BaseAntiHijackDomainNameListGrid = DomainItemListPageAntiHijack;

            BaseValidateDomainNameTextBox = tbxValidateDomainName;
            BaseValidateDomainNamePlaceHolderTextBlock = tbxValidateDomainNamePlaceHolder;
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

            // The singleton's event holds a reference to this page for as long as the handler
            // stays attached, so the page cannot be collected before it is removed.
            MainLogic.Instance.OnPingDomainFinishEventHandler += MainLogic_OnPingDomainFinishEventHandler;
        }
    }
}
