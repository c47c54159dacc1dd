/*
 * Shows one domain's ping result as a list row: name, latency or status text, a status icon, and a
 * speed-tier background behind the speed text. Icons and brushes are built once in the
 * constructor, and Refresh only swaps those shared instances onto the named XAML elements. Refresh
 * overwrites the row's fields from the latest PingResult it is given. Mouse enter and leave
 * handlers swap the row border's background to give a hover highlight.
 */
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriRia.Form
{
    public partial class KRGDomainItemPanel : DomainItemPanel
    {
        /// <summary>
        /// One icon per speed tier, loaded once per panel and reused by every Refresh call.
        /// </summary>
        private readonly BitmapImage statusFastIcon;
        private readonly BitmapImage statusNormalIcon;
        private readonly BitmapImage statusSlowIcon;
        /// <summary>
        /// Parsed by ColorConverter in the constructor, so a malformed string throws when the panel
        /// is constructed.
        /// </summary>
        private const string statusFastColorCode = "#FF5DBBB1";
        private const string statusNormalColorCode = "#FFE6BF6C";
        private const string statusSlowColorCode = "#FFEB8EA1";
        /// <summary>
        /// Named colours for the hover highlight; Transparent on leave removes it again.
        /// </summary>
        private const string panelMouseEnterColorCode = "Gainsboro";
        private const string panelMouseLeaveColorCode = "Transparent";
        /// <summary>
        /// Despite the field names, in this panel these brushes fill DomainNameSpeedBorder's
        /// background, not the text foreground.
        /// </summary>
        private readonly SolidColorBrush statusFastSpeedTextColorBrush;
        private readonly SolidColorBrush statusNormalSpeedTextColorBrush;
        private readonly SolidColorBrush statusSlowSpeedTextColorBrush;
        private readonly SolidColorBrush mouseEnterColorBrush;
        private readonly SolidColorBrush mouseLeaveColorBrush;

        public KRGDomainItemPanel()
        {
            // Must precede the handlers and Refresh, which use elements created from the XAML.
            InitializeComponent();
            this.statusFastIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status-fast.png"));
            this.statusNormalIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status-normal.png"));
            this.statusSlowIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status-slow.png"));
            this.statusFastSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusFastColorCode));
            this.statusNormalSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusNormalColorCode));
            this.statusSlowSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusSlowColorCode));
            this.mouseEnterColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseEnterColorCode));
            this.mouseLeaveColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseLeaveColorCode));
            this.MouseEnter += OnMouseEnter;
            this.MouseLeave += OnMouseLeave;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.DomainNameItemBorder.Background = this.mouseEnterColorBrush;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.DomainNameItemBorder.Background = this.mouseLeaveColorBrush;
        }

        /// <summary>
        /// Chooses text, icon and background from Speed, and uses Status only for rows treated as
        /// slow; it sets no hijack marker.
        /// </summary>
        public override void Refresh(PingResult pingResult)
        {
            this.DomainNameTextBlock.Text = pingResult.Name;
            switch (pingResult.Speed)
            {
                case PingResult.PingSpeed.Fast:
                    {
                        // An elapsed time of 120 displays as "120ms".
                        this.DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                        this.DomainStatusIconImage.Source = this.statusFastIcon;
                        this.DomainNameSpeedBorder.Background = this.statusFastSpeedTextColorBrush;
                        break;
                    }
                case PingResult.PingSpeed.Normal:
                    {
                        this.DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                        this.DomainStatusIconImage.Source = this.statusNormalIcon;
                        this.DomainNameSpeedBorder.Background = this.statusNormalSpeedTextColorBrush;
                        break;
                    }
                // Shares the Slow block, so an unlisted Speed value is drawn as slow.
                default:
                case PingResult.PingSpeed.Slow:
                    {
                        // Normal shows the elapsed time, Warning shows the status code, and Error
                        // shows GetPingErrorMessage's text; an unlisted Status keeps the previous
                        // text.
                        switch (pingResult.Status)
                        {
                            case PingResult.PingStatus.Normal:
                                {
                                    this.DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                                    break;
                                }
                            case PingResult.PingStatus.Warning:
                                {
                                    this.DomainNameSpeedTextBlock.Text = pingResult.StatusCode.ToString();
                                    break;
                                }
                            case PingResult.PingStatus.Error:
                                {
                                    this.DomainNameSpeedTextBlock.Text = GetPingErrorMessage(pingResult);
                                    break;
                                }
                        }
                        // Applied after the text whatever the Status, so every slow row gets the
                        // same icon and background.
                        this.DomainStatusIconImage.Source = this.statusSlowIcon;
                        this.DomainNameSpeedBorder.Background = this.statusSlowSpeedTextColorBrush;
                        break;
                    }
            }
        }
    }
}
