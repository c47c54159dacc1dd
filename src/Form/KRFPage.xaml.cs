/*
 * A page that fills in its base page's control slots with its own named XAML elements and makes
 * its rows KRFDomainItemPanel instances. The constructor only builds the XAML, and InitView then
 * wires controls, builds both domain lists, and subscribes to ping-finished notifications.
 */
using System.Windows.Controls;

namespace AlriRia.Form
{
    public partial class KRFPage : KRPage
    {
        public KRFPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Factory override: rows the base page creates through this method are KRFDomainItemPanel
        /// instances.
        /// </summary>
        protected override DomainItemPanel CreateDomainItemPanel()
        {
            return new KRFDomainItemPanel();
        }

        /// <summary>
        /// Must be called after the constructor, because it reads elements that InitializeComponent
        /// created.
        /// </summary>
        public override void InitView(MainWindow mainWindow)
        {
            this.ParentWindow = mainWindow;
            this.BaseNormalDomainNameListGrid = this.DomainItemListPageNormal;
            this.BaseAntiHijackDomainNameListGrid = this.DomainItemListPageAntiHijack;
            this.BaseValidateDomainNameTextBox = this.tbxValidateDomainName;
            this.BaseValidateDomainNamePlaceHolderTextBlock = this.tbxValidateDomainNamePlaceHolder;
            this.BaseCheckStateImage = this.imgCheckState;
            this.BaseMediaLoading = this.mediaLoading;
            this.BaseMediaLoading.MediaEnded += MediaLoading_MediaEnded;
            this.BaseConfirmMessageBoxBorder = this.ConfirmMessageBox;
            this.BaseConfirmMessageBoxIcon = this.ConfirmMessageBoxIcon;
            this.BaseConfirmMessageBoxMessage = this.ConfirmMessageBoxMessage;
            this.BaseConfirmMessageBoxConfirmButton = this.ConfirmMessageBoxButton;
            this.BaseConfirmMessageBoxConfirmButton.Click += MessageBoxConfirmButton_Click;
            this.BaseInnerMessageBox = this.InnerMessageBox;
            this.BaseInnerMessageBoxIcon = this.InnerMessageBoxIcon;
            this.BaseInnerMessageBoxMessage = this.InnerMessageBoxMessage;
            // Runs after the slot assignments, so the lists are built once every base field is
            // set.
            CreateConnectionList(this.DomainItemListPageNormal);
            CreateConnectionList(this.DomainItemListPageAntiHijack);
            // MainLogic.Instance is shared, and each InitView call adds one more handler to its
            // event.
            MainLogic.Instance.OnPingDomainFinishEventHandler += MainLogic_OnPingDomainFinishEventHandler;
        }
    }
}
