/*
 * Shows one domain's ping result as a list row: the domain name, a latency or status text coloured
 * by speed tier, a matching status icon, and a hijack marker. The constructor loads the three
 * icons and builds all brushes once, and Refresh only swaps those shared instances onto the named
 * XAML elements. Refresh overwrites the row's fields from the PingResult it is given, so the row
 * always reflects the latest result it was given. Mouse enter and leave handlers change the row
 * border's background to give a hover highlight.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriRia.Form
{
    public partial class KRFDomainItemPanel : DomainItemPanel
    {
        /// <summary>
        /// One icon per speed tier, loaded once per panel in the constructor and reused by every
        /// Refresh call.
        /// </summary>
        private readonly BitmapImage statusFastIcon;
        private readonly BitmapImage statusNormalIcon;
        private readonly BitmapImage statusSlowIcon;
        /// <summary>
        /// Colour strings parsed by ColorConverter in the constructor, so a malformed string throws
        /// when the panel is built rather than during Refresh.
        /// </summary>
        private const string statusFastColorCode = "#FF97EE71";
        private const string statusNormalColorCode = "#FFEBD64F";
        private const string statusSlowColorCode = "#FFDAA870";
        /// <summary>
        /// Named colours for the hover highlight; leaving restores Transparent, so the row shows
        /// what is behind it again.
        /// </summary>
        private const string panelMouseEnterColorCode = "Gray";
        private const string panelMouseLeaveColorCode = "Transparent";
        /// <summary>
        /// In this panel the speed brushes colour the speed text's foreground.
        /// </summary>
        private readonly SolidColorBrush statusFastSpeedTextColorBrush;
        private readonly SolidColorBrush statusNormalSpeedTextColorBrush;
        private readonly SolidColorBrush statusSlowSpeedTextColorBrush;
        private readonly SolidColorBrush mouseEnterColorBrush;
        private readonly SolidColorBrush mouseLeaveColorBrush;

        public KRFDomainItemPanel()
        {
            // Must run before anything else, because the handlers and Refresh use elements that
            // InitializeComponent creates from the XAML.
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
        /// Picks text, colour and icon from Speed first, and only looks at Status for rows treated
        /// as slow.
        /// </summary>
        public override void Refresh(PingResult pingResult)
        {
            this.DomainNameTextBlock.Text = pingResult.Name;
            switch (pingResult.Speed)
            {
                case PingResult.PingSpeed.Fast:
                    {
                        // ElapsedTime is shown with an "ms" suffix, so an elapsed time of 42
                        // displays as "42ms".
                        this.DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                        this.DomainNameSpeedTextBlock.Foreground = this.statusFastSpeedTextColorBrush;
                        this.DomainStatusIconImage.Source = this.statusFastIcon;
                        break;
                    }
                case PingResult.PingSpeed.Normal:
                    {
                        this.DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                        this.DomainNameSpeedTextBlock.Foreground = this.statusNormalSpeedTextColorBrush;
                        this.DomainStatusIconImage.Source = this.statusNormalIcon;
                        break;
                    }
                // The default label shares the Slow block, so any Speed value other than Fast or
                // Normal is drawn with the slow colour and icon.
                default:
                case PingResult.PingSpeed.Slow:
                    {
                        // For a slow row, Normal still shows the time, Warning shows the status
                        // code, and Error shows the text from GetPingErrorMessage; any other
                        // Status leaves the previous text in place.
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
                        // The slow colour and icon are set after the text, whichever Status branch
                        // ran.
                        this.DomainNameSpeedTextBlock.Foreground = this.statusSlowSpeedTextColorBrush;
                        this.DomainStatusIconImage.Source = this.statusSlowIcon;
                        break;
                    }
            }
            bool isHijackDomain = pingResult.DomainItem.IsHijack();
            // Hidden rather than Collapsed keeps the icon's layout space, so rows line up whether
            // or not the marker shows.
            this.DomainStatusHijackIconImage.Visibility = isHijackDomain ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
