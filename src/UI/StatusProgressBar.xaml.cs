/*
 * Draws a segmented status bar as a row of images inside StatusBarItemList. CheckBarCount works
 * out how many segments fit the control's Width, adds images when more are needed and collapses
 * the extra ones rather than removing them. Refresh calls it first and then colours a share of the
 * visible segments by progress and colour mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AlriRia.UI
{
    /// <summary>
    /// StatusProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class StatusProgressBar : UserControl
    {
        public StatusProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CheckBarCount reads both values on every call, but BarGap becomes the right margin only
        /// of images added after it is set.
        /// </summary>
        public int BarWidth = 7;
        public int BarGap = 3;

        /// <summary>
        /// 检查进度条数量，返回当前应有的数量
        /// </summary>
        /// <returns></returns>
        public int CheckBarCount()
        {
            // With Width 100, BarWidth 7 and BarGap 3, floor(93 / 10) = 9, plus 1 gives 10 bars,
            // which take 10*7 + 9*3 = 97 units.
            int intBarCount = (int)Math.Floor((Width - BarWidth) / (BarWidth + BarGap)) + 1; //当前应有的数量
            int intCurrentBarCount = StatusBarItemList.Children.Count; //已有数量

            //恢复显示
            for (int nI = 0; nI < Math.Min(intBarCount, intCurrentBarCount); nI++)
            {
                // Re-shows images that an earlier call at a smaller width collapsed.
                StatusBarItemList.Children[nI].Visibility = Visibility.Visible;
            }

            //补足
            for (int nI = intCurrentBarCount; nI < intBarCount; nI++)
            {
                // New segments start white until Refresh recolours them.
                Image oImage = new();
                oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-white.png"));
                oImage.Margin = new Thickness(0, 0, BarGap, 0);
                StatusBarItemList.Children.Add(oImage);
            }

            //裁减
            if (intCurrentBarCount > intBarCount)
            {
                // Surplus images are collapsed, not removed, so a later wider layout reuses them
                // through the first loop.
                for (int nI = intBarCount; nI < intCurrentBarCount; nI++)
                {
                    var oImage = StatusBarItemList.Children[nI] as Image;
                    oImage.Visibility = Visibility.Collapsed;
                }
            }

            return intBarCount;
        }

        /// <summary>
        /// 刷新进度条
        /// </summary>
        /// <param name="progress">进度数值</param>
        /// <param name="colorMode">0=普通 1=警告 2=错误 3=未初始化</param>
        public void Refresh(float progress, int colorMode)
        {
            // CheckBarCount guarantees at least BarCount children, so indexing below BarCount
            // stays in range.
            int BarCount = CheckBarCount();
            // Progress is a percentage and the cast truncates: 10 bars at 45 gives 4.5, so 4 lit
            // segments.
            int CurrentBarCount = (int)(BarCount * progress / 100);
            for (int nI = 0; nI < BarCount; nI++)
            {
                var oImage = StatusBarItemList.Children[nI] as Image;
                if (nI < CurrentBarCount)
                {
                    switch (colorMode)
                    {
                        case 0:
                            oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-green.png"));
                            break;
                        case 1:
                            oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-yellow.png"));
                            break;
                        case 2:
                            oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-red.png"));
                            break;
                        // Mode 3, or any other unknown value, paints lit segments white, the same
                        // as unlit ones.
                        default:
                            oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-white.png"));
                            break;
                    }
                }
                else
                {
                    // Resetting unlit segments clears any colour left by a higher earlier
                    // progress.
                    oImage.Source = new BitmapImage(Utility.ResourceLink("Asset/Image/status-bar-white.png"));
                }
            }
        }
    }
}
