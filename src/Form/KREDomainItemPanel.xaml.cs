/*
 * Shows one domain's ping result as a row: the name, a latency or error text in a tier color, a
 * row of status-bar images filled in proportion to speed, and a hijack icon. The constructor loads
 * the four status images and builds every brush once, so Refresh only swaps shared references.
 * Refresh picks a band from the elapsed time and passes a percentage and speed tier to
 * RefreshProgressBar, which lights that share of the StatusBarItemList images. The hover handlers
 * swap the border background between gray and transparent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriRia.Form
{
    /// <summary>
    /// KREDomainItemPanel.xaml 的互動邏輯
    /// </summary>
    public partial class KREDomainItemPanel : DomainItemPanel
    {
        /// <summary>
        /// Speed tier that picks which icon lights the filled status bars; Refresh maps
        /// elapsed-time bands onto it.
        /// </summary>
        private enum EStatusSpeed
        {
            Fast,
            Normal,
            Slow,
        }

        private readonly BitmapImage statusFastIcon;
        private readonly BitmapImage statusNormalIcon;
        private readonly BitmapImage statusSlowIcon;
        private readonly BitmapImage statusEmptyIcon;

        private const string statusFastColorCode = "#FF60D556";
        private const string statusNormalColorCode = "#FFFF9D01";
        private const string statusSlowColorCode = "#FFFF6B51";

        private const string panelMouseEnterColorCode = "Gray";
        private const string panelMouseLeaveColorCode = "Transparent";

        private readonly SolidColorBrush statusFastSpeedTextColorBrush;
        private readonly SolidColorBrush statusNormalSpeedTextColorBrush;
        private readonly SolidColorBrush statusSlowSpeedTextColorBrush;

        private readonly SolidColorBrush mouseEnterColorBrush;
        private readonly SolidColorBrush mouseLeaveColorBrush;

        public KREDomainItemPanel()
        {
            InitializeComponent();

            statusFastIcon = new BitmapImage(Utility.ResourceLink(@"/Asset/Image/status-bar-green.png"));
            statusNormalIcon = new BitmapImage(Utility.ResourceLink(@"/Asset/Image/status-bar-yellow.png"));
            statusSlowIcon = new BitmapImage(Utility.ResourceLink(@"/Asset/Image/status-bar-red.png"));
            statusEmptyIcon = new BitmapImage(Utility.ResourceLink(@"/Asset/Image/status-bar-white.png"));

            statusFastSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusFastColorCode));
            statusNormalSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusNormalColorCode));
            statusSlowSpeedTextColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusSlowColorCode));

            // ColorConverter.ConvertFromString also accepts named colors such as these, and the
            // cast to Color holds for any string it parses.
            mouseEnterColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseEnterColorCode));
            mouseLeaveColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(panelMouseLeaveColorCode));

            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            DomainNameItemBorder.Background = mouseEnterColorBrush;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            DomainNameItemBorder.Background = mouseLeaveColorBrush;
        }

        /// <summary>
        /// Lights the first progress percent of the StatusBarItemList children with the tier's icon
        /// and sets the rest to the white empty icon; with six children and progress 83, 6 * 83 /
        /// 100 = 4.98 truncates to 4 lit bars, and progress 0 empties all of them.
        /// </summary>
        private void RefreshProgressBar(float progress, EStatusSpeed colorMode)
        {
            var itemCount = StatusBarItemList.Children.Count;
            var progressCount = (int)(itemCount * progress / 100);

            for (var i = 0; i < itemCount; ++i)
            {
                // The as-cast gives null for a child that is not an Image, and the null-forgiving
                // operator only silences the warning, so every child of StatusBarItemList must be
                // an Image.
                var statusBar = StatusBarItemList.Children[i] as Image;

                if (i >= progressCount)
                {
                    statusBar!.Source = statusEmptyIcon;
                    continue;
                }

                switch (colorMode)
                {
                    case EStatusSpeed.Fast:
                        {
                            statusBar!.Source = statusFastIcon;
                            break;
                        }
                    case EStatusSpeed.Normal:
                        {
                            statusBar!.Source = statusNormalIcon;
                            break;
                        }
                    case EStatusSpeed.Slow:
                        {
                            statusBar!.Source = statusSlowIcon;
                            break;
                        }
                    // Only a value cast outside the three members reaches here, and it draws an
                    // empty bar.
                    default:
                        {
                            statusBar!.Source = statusEmptyIcon;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Sets the name and speed text, then chooses the brush and bar fill by status; a status
        /// other than the three handled leaves the previous speed text, brush and bars in place.
        /// </summary>
        public override void Refresh(PingResult pingResult)
        {
            DomainNameTextBlock.Text = pingResult.Name;
            switch (pingResult.Status)
            {
                case PingResult.PingStatus.Normal:
                    {
                        DomainNameSpeedTextBlock.Text = string.Format("{0}ms", pingResult.ElapsedTime);

                        // Bands use strict less-than, so exactly 150 ms lands in the second band:
                        // under 150 and under 300 both use the fast tier at 100 and 83 percent,
                        // under 700 and 1500 the normal tier at 66 and 49, and under 3000 and
                        // above the slow tier at 32 and 15.
                        if(pingResult.ElapsedTime < 150)
                        {
                            DomainNameSpeedTextBlock.Foreground = statusFastSpeedTextColorBrush;
                            RefreshProgressBar(100, EStatusSpeed.Fast);
                        }
                        else if(pingResult.ElapsedTime < 300)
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
                    }
                case PingResult.PingStatus.Warning:
                    {
                        // Warning and Error both pass 0, so every bar shows the empty icon
                        // whatever tier is given.
                        DomainNameSpeedTextBlock.Text = pingResult.StatusCode.ToString();
                        DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                        RefreshProgressBar(0, EStatusSpeed.Slow);
                        break;
                    }
                case PingResult.PingStatus.Error:
                    {
                        DomainNameSpeedTextBlock.Text = GetPingErrorMessage(pingResult);
                        DomainNameSpeedTextBlock.Foreground = statusSlowSpeedTextColorBrush;
                        RefreshProgressBar(0, EStatusSpeed.Slow);
                        break;
                    }
            }

            // Hidden, unlike Collapsed, keeps the icon's layout space so the row does not shift;
            // DomainItem must be non-null here.
            DomainStatusHijackIconImage.Visibility = pingResult.DomainItem!.IsHijack()? Visibility.Visible : Visibility.Hidden;
        }
    }
}
