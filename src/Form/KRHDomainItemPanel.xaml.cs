/*
 * Renders one domain row for the KRH page. It shows the domain name, the ping result as text and
 * as a colour, a bar of Image children filled in proportion to speed, and a hijack marker. The
 * constructor loads the icons and brushes once and hooks mouse enter and leave to swap the row
 * background. Refresh maps a PingResult to a speed band, and RefreshProgressBar turns that band's
 * percentage into a count of filled images.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriRia.Form
{
    public partial class KRHDomainItemPanel : DomainItemPanel
    {
        /// <summary>
        /// Selects which icon set fills the bar, and is chosen per latency band in Refresh.
        /// </summary>
        private enum EStatusSpeed
        {
            Fast,
            Normal,
            Slow,
        }

        /// <summary>
        /// Built once per panel in the constructor and then reused on every Refresh, rather than
        /// loaded again for each result.
        /// </summary>
        private readonly BitmapImage statusFastIcon;
        private readonly BitmapImage statusNormalIcon;
        private readonly BitmapImage statusSlowIcon;
        private readonly BitmapImage statusEmptyIcon;

        /// <summary>
        /// Hex colour strings that the constructor parses with ColorConverter into the speed-text
        /// brushes.
        /// </summary>
        private const string statusFastColorCode = "#364156";
        private const string statusNormalColorCode = "#364156";
        private const string statusSlowColorCode = "#364156";

        /// <summary>
        /// Background colours that the hover handlers switch between on DomainNameItemBorder.
        /// </summary>
        private const string panelMouseEnterColorCode = "#D0DAE6";
        private const string panelMouseLeaveColorCode = "#D4DEEA";

        private readonly SolidColorBrush statusFastSpeedTextColorBrush;
        private readonly SolidColorBrush statusNormalSpeedTextColorBrush;
        private readonly SolidColorBrush statusSlowSpeedTextColorBrush;

        private readonly SolidColorBrush mouseEnterColorBrush;
        private readonly SolidColorBrush mouseLeaveColorBrush;

        public KRHDomainItemPanel()
        {
            InitializeComponent();

            statusFastIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status_bar_fast.png"));
            statusNormalIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status_bar_fast.png"));
            statusSlowIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status_bar_fast.png"));
            statusEmptyIcon = new BitmapImage(Utility.ResourceLink("/Asset/Image/status_bar_empty.png"));

            statusFastSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusFastColorCode));
            statusNormalSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusNormalColorCode));
            statusSlowSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusSlowColorCode));

            mouseEnterColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseEnterColorCode));
            mouseLeaveColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseLeaveColorCode));

            // These handlers are attached for the panel's whole lifetime, with no matching detach.
            this.MouseEnter += OnMouseEnter;
            this.MouseLeave += OnMouseLeave;
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DomainNameItemBorder.Background = mouseEnterColorBrush;
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DomainNameItemBorder.Background = mouseLeaveColorBrush;
        }

        /// <summary>
        /// Takes progress as a 0–100 percentage and fills that share of StatusBarItemList's
        /// children. The filled count is truncated by the int cast. For example, 6 children at 83
        /// gives 6*83/100 = 4.98, so 4 images are filled and 2 are empty. A value of 100 fills all
        /// of them and 0 fills none. Every child must be an Image, because the as-cast yields null
        /// for any other child and the Source assignment would then throw.
        /// </summary>
        private void RefreshProgressBar(float progress, EStatusSpeed colorMode)
        {
            int capacity = StatusBarItemList.Children.Count;
            int total = (int)(capacity * progress / 100f);

            for (int i = 0; i < capacity; ++i)
            {
                Image image = StatusBarItemList.Children[i] as Image;
                if (i < total)
                {
                    switch(colorMode)
                    {
                        case EStatusSpeed.Fast:   image.Source = statusFastIcon;   break;
                        case EStatusSpeed.Normal: image.Source = statusNormalIcon; break;
                        case EStatusSpeed.Slow:   image.Source = statusSlowIcon;   break;
                        default:                  image.Source = statusEmptyIcon;  break;
                    }
                }
                else
                {
                    // Images past the filled count are reset every time, so a shorter bar clears
                    // what an earlier, longer one drew.
                    image.Source = statusEmptyIcon;
                }
            }
        }

        /// <summary>
        /// Chooses the text, colour and bar fill from the result's status. For Normal, the latency
        /// bands are &lt;150, &lt;300, &lt;700, &lt;1500 and &lt;3000 ms, with anything slower
        /// falling to the last band. Each upper bound is exclusive, so exactly 150 ms lands in the
        /// second band at 83%. For example, 450 ms reaches the third branch and gives Normal colour
        /// with a 66% bar.
        /// </summary>
        public override void Refresh(PingResult pingResult)
        {
            DomainNameTextBlock.Text = pingResult.Name;

            switch (pingResult.Status)
            {
                case PingResult.PingStatus.Normal:
                    DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);
                    if (pingResult.ElapsedTime < 150)
                    {
                        DomainNameSpeedTextBlock.Foreground = statusFastSpeedTextColorBrush;
                        RefreshProgressBar(100, EStatusSpeed.Fast);
                    }
                    else if (pingResult.ElapsedTime < 300)
                    {
                        DomainNameSpeedTextBlock.Foreground = statusFastSpeedTextColorBrush;
                        RefreshProgressBar(83, EStatusSpeed.Fast);
                    }
                    else if (pingResult.ElapsedTime < 700)
                    {
                        DomainNameSpeedTextBlock.Foreground = statusNormalSpeedTextColorBrush;
                        RefreshProgressBar(66, EStatusSpeed.Normal);
                    }
                    else if (pingResult.ElapsedTime < 1500)
                    {
                        DomainNameSpeedTextBlock.Foreground = statusNormalSpeedTextColorBrush;
                        RefreshProgressBar(49, EStatusSpeed.Normal);
                    }
                    else if (pingResult.ElapsedTime < 3000)
                    {
                        DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                        RefreshProgressBar(32, EStatusSpeed.Slow);
                    }
                    else
                    {
                        DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                        RefreshProgressBar(15, EStatusSpeed.Slow);
                    }
                    break;
                // For Warning, the status code replaces the millisecond text and the bar is
                // emptied.
                case PingResult.PingStatus.Warning:
                    DomainNameSpeedTextBlock.Text = pingResult.StatusCode.ToString();
                    DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                    RefreshProgressBar(0, EStatusSpeed.Slow);
                    break;
                case PingResult.PingStatus.Error:
                    // The error text comes from the base class GetPingErrorMessage.
                    DomainNameSpeedTextBlock.Text = GetPingErrorMessage(pingResult);
                    DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                    RefreshProgressBar(0, EStatusSpeed.Slow);
                    break;
            }

            // Hidden, unlike Collapsed, keeps the icon's layout space, so the row does not shift
            // when the hijack state changes.
            DomainStatusHijackIconImage.Visibility = pingResult.DomainItem.IsHijack() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }
    }
}
