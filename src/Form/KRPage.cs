/*
 * Base page that shows two paged grids of domain ping results, the normal line and the anti-hijack
 * line. It keeps each list merged and sorted as ping results arrive, and its paging buttons move
 * either list alone or both together. CreateConnectionList must build a grid's fixed cells before
 * RefreshPage fills them, because RefreshPage finds each cell by its position. The page also holds
 * a domain-check text box with a live validity icon, a command that points the active adapter's
 * DNS at a fixed address, a looping loading animation, a timed message box that hides itself after
 * a cancellable background delay, and a confirm box that raises an event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace AlriRia.Form
{
    public abstract class KRPage : Page
    {
        protected MainWindow ParentWindow;
        // Controllers

        protected Grid BaseNormalDomainNameListGrid;
        /// <summary>
        /// This class reads these control references but never assigns them, so they must point at
        /// the page's controls before the matching handlers run. Only a few uses null-check them.
        /// </summary>
        protected Grid BaseAntiHijackDomainNameListGrid;
		protected TextBox BaseValidateDomainNameTextBox;
        protected TextBlock BaseValidateDomainNamePlaceHolderTextBlock;
        protected Image BaseCheckStateImage;
        protected MediaElement BaseMediaLoading;
        protected Border BaseInnerMessageBox;
        protected Image BaseInnerMessageBoxIcon;
        protected TextBlock BaseInnerMessageBoxMessage;
        protected Button BaseInnerMessageBoxCloseButton;
        protected Border BaseConfirmMessageBoxBorder;
        protected Image BaseConfirmMessageBoxIcon;
        protected TextBlock BaseConfirmMessageBoxMessage;
        protected Button BaseConfirmMessageBoxConfirmButton;
        // CORE
        public int PageRows = 5;
        /// <summary>
        /// PageRows and PageCols fix the grid's shape, and with the defaults one page holds 5
        /// results. Changing them after CreateConnectionList has run puts the grid's cells out of
        /// step with RefreshPage's indexing.
        /// </summary>
        public int PageCols = 1;

        /// <summary>
        /// Each list has its own current page, counted from 1. PageOfBoth is a separate page used
        /// by the buttons that move both lists together.
        /// </summary>
        public int PageOfNormalLine = 1;
        /// <summary>
        /// The ping-finish handler keeps this list sorted ascending by SortValue, with one entry
        /// per DomainName.
        /// </summary>
        public List<PingResult> domainPingResults = new();

        public int PageOfHijackLine = 1;
        public List<PingResult> domainHijackPingResults = new();

        public int PageOfBoth = 1;
        /// <summary>
        /// Token source for the pending auto-hide of the timed message box. It is null when no
        /// auto-hide is pending.
        /// </summary>
        CancellationTokenSource? cancellationTokenSource;

        public int PageSize => PageRows * PageCols;
        /// <summary>
        /// The page count rounds up. For example, 11 results with a page size of 5 give 11/5 = 2,
        /// plus 1 for the remainder, so 3 pages. An empty list gives 0.
        /// </summary>
        public int TotalPageOfNormalLine => domainPingResults != null && PageSize > 0 ? domainPingResults.Count / PageSize + (domainPingResults.Count % PageSize > 0 ? 1 : 0) : 0;
        public int TotalPageOfHijackLine => domainHijackPingResults != null && PageSize > 0 ? domainHijackPingResults.Count / PageSize + (domainHijackPingResults.Count % PageSize > 0 ? 1 : 0) : 0;



        /// <summary>
        /// These hooks run after a paging button has clamped the new page number and before the
        /// grid is redrawn. By default they do nothing.
        /// </summary>
        protected virtual void OnNormalPageNumberChange(int page) { }
        protected virtual void OnAntiHijackPageNumberChange(int page) { }
        protected virtual void OnBothPageNumberChange(int page) { }

        public abstract void InitView(MainWindow mainWindow);

        /// <summary>
        /// Rebuilds the grid as PageRows by PageCols cells of equal star size. It then adds one
        /// hidden item panel per cell, row by row, so that child index r * PageCols + c is the cell
        /// RefreshPage fills for that position.
        /// </summary>
        protected void CreateConnectionList(Grid panel)
        {
            panel.RowDefinitions.Clear();
            for (int i = 0; i < PageRows; i++)
            {
                panel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
            panel.ColumnDefinitions.Clear();
            for (int i = 0; i < PageCols; i++)
            {
                panel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            for (int r = 0; r < PageRows; r++)
            {
                for (int c = 0; c < PageCols; c++)
                {
                    DomainItemPanel domainItemPanel = CreateDomainItemPanel();
                    domainItemPanel.Visibility = Visibility.Hidden;
                    panel.Children.Add(domainItemPanel);
                    Grid.SetRow(domainItemPanel, r);
                    Grid.SetColumn(domainItemPanel, c);
                }
            }
        }

        /// <summary>
        /// Factory for the panel placed in each cell. Subclasses choose the concrete panel type.
        /// </summary>
        protected abstract DomainItemPanel CreateDomainItemPanel();


        /// <summary>
        /// Shows one page of results in a grid built by CreateConnectionList, taking the panel for
        /// each cell by its child index. Cells past the end of the list are hidden and their
        /// DomainPingResult is cleared, so the last page may be partly empty.
        /// </summary>
        public virtual void RefreshPage(Grid gridPage, List<PingResult> pingResults, int page)
        {
            // A page number below 1, such as the 0 stored when a list is empty, is shown as page
            // 1.
            if (page < 1)
            {
                page = 1;
            }
            var children = gridPage.Children;
            for (int r = 0; r < PageRows; r++)
            {
                for (int c = 0; c < PageCols; c++)
                {
                    int index = r * PageCols + c;
                    // The first cell of page p maps to result (p - 1) * PageSize. For example,
                    // with 5 cells on page 3, cells 0..4 show results 10..14.
                    var indexOfDomain = (page - 1) * PageSize + index;
                    var panel = children[index] as DomainItemPanel;
                    if (indexOfDomain < 0 || indexOfDomain >= pingResults.Count)
                    {
                        panel.Visibility = Visibility.Hidden;
                        panel.DomainPingResult = null;
                        continue;
                    }
                    panel.Visibility = Visibility.Visible;
                    var domainPingResult = pingResults[indexOfDomain];
                    panel.Refresh(domainPingResult);
                    panel.DomainPingResult = domainPingResult;
                }
            }
        }
        protected void ButtonNormalLeft_Click(object sender, RoutedEventArgs args)
        {
            // The page is clamped at 1, so repeated left clicks stay on the first page.
            PageOfNormalLine--;
            if (PageOfNormalLine < 1)
            {
                PageOfNormalLine = 1;
            }
            OnNormalPageNumberChange(PageOfNormalLine);
            RefreshPage(BaseNormalDomainNameListGrid, domainPingResults, PageOfNormalLine);
        }
        protected void ButtonNormalRight_Click(object sender, RoutedEventArgs args)
        {
            PageOfNormalLine++;
            // The page is clamped at the last page. With an empty list max is 0, so the stored
            // page becomes 0 and RefreshPage shows it as page 1.
            var max = TotalPageOfNormalLine;
            if (PageOfNormalLine > max)
            {
                PageOfNormalLine = max;
            }
            OnNormalPageNumberChange(PageOfNormalLine);
            RefreshPage(BaseNormalDomainNameListGrid, domainPingResults, PageOfNormalLine);
        }

        protected void ButtonHijackLeft_Click(object sender, RoutedEventArgs args)
        {
            PageOfHijackLine--;
            if (PageOfHijackLine < 1)
            {
                PageOfHijackLine = 1;
            }
            OnAntiHijackPageNumberChange(PageOfHijackLine);
            RefreshPage(BaseAntiHijackDomainNameListGrid, domainHijackPingResults, PageOfHijackLine);
        }
        protected void ButtonHijackRight_Click(object sender, RoutedEventArgs args)
        {
            // Uses the same clamping as the normal list, but against the hijack list's page count.
            PageOfHijackLine++;
            var max = TotalPageOfHijackLine;
            if (PageOfHijackLine > max)
            {
                PageOfHijackLine = max;
            }
            OnAntiHijackPageNumberChange(PageOfHijackLine);
            RefreshPage(BaseAntiHijackDomainNameListGrid, domainHijackPingResults, PageOfHijackLine);
        }

        #region Events
        /// <summary>
        /// Requires administrator rights, then asks OSHelper to set the active adapter's DNS to the
        /// fixed address. A false result with neither message nor ip filled in is reported as no
        /// active adapter. Otherwise a non-empty message is shown as failure text for 5 seconds,
        /// and an empty message counts as success.
        /// </summary>
        protected void ButtonDNSFix_Click(object sender, RoutedEventArgs e)
        {
            if (!OSHelper.IsAdministrator())
            {
                ShowMessageBox(false, "必须以系统管理员身分执行!!!", 3000);
                return;
            }
            string message = null;
            string ip = null;
            if (!OSHelper.SetActiveDNS("8.8.8.8", ref message, ref ip) && message == null && ip == null)
            {
                ShowMessageBox(false, "找不到当前作用中的网卡!!!", 3000);
                return;
            }
            if (message.Length > 0)
            {
                ShowMessageBox(false, message, 5000);
                return;
            }
            ShowMessageBox(true, "设置完毕", 3000);
        }

        /// <summary>
        /// Runs when a domain ping finishes. It picks the hijack or normal list from the result's
        /// domain item, then either updates the entry with the same DomainName in place or appends
        /// a new one. It then re-sorts the list and redraws that list's own current page;
        /// PageOfBoth is not used here.
        /// </summary>
        protected void MainLogic_OnPingDomainFinishEventHandler(PingResult pingResult)
        {
            List<PingResult>? pingResults;
            Grid gridPage;
            int page;
            // The null-forgiving operator assumes every result carries a DomainItem.
            if (pingResult.DomainItem!.IsHijack())
            {
                pingResults = domainHijackPingResults;
                gridPage = BaseAntiHijackDomainNameListGrid;
                page = PageOfHijackLine;
            }
            else
            {
                pingResults = domainPingResults;
                gridPage = BaseNormalDomainNameListGrid;
                page = PageOfNormalLine;
            }
            var pingResultOld = pingResults.Find(x => x.DomainName == pingResult.DomainName);
            if (pingResultOld == null)
            {
                pingResults.Add(pingResult);
            }
            else
            {
                pingResultOld.Update(pingResult);
            }
            // The list is sorted again after every update, so a result can move to another page
            // when its SortValue changes.
            pingResults.Sort((a, b) => a.SortValue.CompareTo(b.SortValue));
            RefreshPage(gridPage, pingResults, page);
        }

        /// <summary>
        /// Clicking the placeholder text focuses the box under it. The box's focus handlers then
        /// hide the placeholder, and show it again on leaving only if the box is empty.
        /// </summary>
        protected void ValidateDomainNamePlaceHolderTextBlock_MouseDown(object sender, RoutedEventArgs e)
        {
            BaseValidateDomainNameTextBox.Focus();
        }
        protected void ValidateDomainNameTextBox_GetFocus(object sender, RoutedEventArgs e)
        {
            BaseValidateDomainNamePlaceHolderTextBlock.Visibility = Visibility.Hidden;
        }
        protected void ValidateDomainNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            BaseValidateDomainNamePlaceHolderTextBlock.Visibility = string.IsNullOrEmpty(BaseValidateDomainNameTextBox.Text)
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        protected void ValidateDomainNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BaseCheckStateImage != null)
            {
                BaseCheckStateImage.Visibility = !string.IsNullOrEmpty(BaseValidateDomainNameTextBox.Text)
                    ? Visibility.Visible
                    : Visibility.Hidden;
                if (BaseCheckStateImage.Visibility != Visibility.Visible)
                {
                    return;
                }
            }
            string input = BaseValidateDomainNameTextBox.Text.Trim();
            string host = string.Empty;
            try
            {
                if (Uri.IsWellFormedUriString(input, UriKind.Absolute))
                {
                    host = new Uri(input).Host;
                }
            }
            catch (Exception) { }
            finally
            {
                // The finally block falls back to the raw input when the URI check fails, throws
                // or gives an empty host.
                if (string.IsNullOrEmpty(host))
                {
                    host = input;
                }
            }
            if (BaseCheckStateImage != null)
            {
                BaseCheckStateImage.Source = new BitmapImage(Utility.ResourceLink(MainLogic.Instance.IsDomainNameValid(host)
                    ? "Asset/Image/check-valid.png"
                    : "Asset/Image/check-invalid.png"));
            }
        }

        /// <summary>
        /// Enter runs the same check as the check button and skips input that is empty or only
        /// whitespace.
        /// </summary>
        protected void ValidateDomainName_KeyPress(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                string input = BaseValidateDomainNameTextBox.Text.Trim();
                if (string.IsNullOrEmpty(input))
                {
                    return;
                }
                CheckDomain(input);
            }
        }
        #endregion
        #region MediaElementHelper
        /// <summary>
        /// Rewinds the loading animation to 1 ms each time it ends. Any error is logged rather than
        /// thrown out of the media event.
        /// </summary>
        protected void MediaLoading_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                BaseMediaLoading.Position = TimeSpan.FromMilliseconds(1);
            }
            catch (Exception exception)
            {
                Logger.Error("{0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// ShowLoading and HideLoading only toggle visibility. Any exception, such as one from a
        /// null control, is logged and swallowed.
        /// </summary>
        public void ShowLoading()
        {
            try
            {
                BaseMediaLoading.Visibility = Visibility.Visible;
            }
            catch (Exception exception)
            {
                Logger.Error("{0}\n{1}", exception.Message, exception.StackTrace);
            }
        }
        public void HideLoading()
        {
            try
            {
                BaseMediaLoading.Visibility = Visibility.Hidden;
            }
            catch (Exception exception)
            {
                Logger.Error("{0}\n{1}", exception.Message, exception.StackTrace);
            }
        }
        /// <summary>
        /// Raised after the confirm button has hidden the confirm box. Subscribers decide what
        /// confirming does.
        /// </summary>
        public delegate void MessageBoxConfirmEventHandler();
        public event MessageBoxConfirmEventHandler? MessageBoxConfirmEvent;
        /// <summary>
        /// Shows the confirm box with the given text. Unlike ShowMessageBox it has no timer, so it
        /// stays up until its button is clicked.
        /// </summary>
        public void PopMessageBox(string message)
        {
            BaseConfirmMessageBoxMessage.Text = message;
            BaseConfirmMessageBoxBorder.Visibility = Visibility.Visible;
        }
        public void MessageBoxConfirmButton_Click(object sender, RoutedEventArgs routedEvent)
        {
            if (BaseConfirmMessageBoxBorder != null)
            {
                BaseConfirmMessageBoxBorder.Visibility = Visibility.Hidden;
            }
            MessageBoxConfirmEvent?.Invoke();
        }

        /// <summary>
        /// Hides the timed message box and cancels any pending auto-hide. Because the source is
        /// cancelled and dropped, an older delayed callback finds its token cancelled and does
        /// nothing. The box is hidden in the finally block even if cancelling throws.
        /// </summary>
        protected void CancelMessageBox()
        {
            try
            {
                if (cancellationTokenSource != null)
                {
                    if (cancellationTokenSource.Token.CanBeCanceled)
                    {
                        cancellationTokenSource.Cancel();
                        cancellationTokenSource = null;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("{0}\n{1}", exception.Message, exception.StackTrace);
            }
            finally
            {
                BaseInnerMessageBox.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Shows the timed box with a pass or fail icon. It first cancels the previous timer so
        /// that an older message's delay cannot hide this one early. For a positive displayMs, a
        /// background task waits that long and then hides the box only if its token is still live.
        /// A displayMs of 0 or less keeps the box up until the next ShowMessageBox or
        /// CancelMessageBox.
        /// </summary>
        public void ShowMessageBox(bool okOrFailed, string message, int displayMs = 3000)
        {
            CancelMessageBox();
            BaseInnerMessageBoxIcon.Source = new BitmapImage(Utility.ResourceLink(okOrFailed ? "Asset/Image/check-valid.png" : "Asset/Image/check-invalid.png"));
            BaseInnerMessageBoxMessage.Text = message;
            BaseInnerMessageBox.Visibility = Visibility.Visible;
            try
            {
                cancellationTokenSource = new CancellationTokenSource();
                var token = cancellationTokenSource.Token;
                if (displayMs > 0)
                {
                    Task.Run(() =>
                    {
                        Task.Delay(displayMs).Wait();
                        // UI controls may only be touched on the dispatcher thread, so the hide is
                        // posted there instead of running on the pool thread.
                        Dispatcher.BeginInvoke(() =>
                        {
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                            CancelMessageBox();
                        });
                    }, token);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("{0}\n{1}", exception.Message, exception.StackTrace);
            }
        }
        #endregion
        /// <summary>
        /// Unlike the live check, this parses with new Uri directly. A bare name like example.com
        /// throws and is checked as typed, while a full URL is reduced to its host. The verdict
        /// from MainLogic.Instance.IsDomainNameValid is shown as a timed message.
        /// </summary>
        private void CheckDomain(string validateDomainName)
        {
            if (string.IsNullOrEmpty(validateDomainName))
            {
                return;
            }
            string host;
            try
            {
                var uri = new Uri(validateDomainName);
                host = uri.Host;
            }
            catch (Exception)
            {
                host = validateDomainName;
            }
            if (MainLogic.Instance.IsDomainNameValid(host))
            {
                ShowMessageBox(true, "合法域名", 3000);
                return;
            }
            ShowMessageBox(false, "该域名有安全疑虑", 3000);
        }
        protected void CheckDomainButton_Click(object sender, RoutedEventArgs e)
        {
            string input = BaseValidateDomainNameTextBox.Text.Trim();
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            CheckDomain(input);
        }
        /// <summary>
        /// The buttons for both lists move one shared page and redraw both grids with it. Once the
        /// shorter list runs out of pages, its grid shows only hidden cells.
        /// </summary>
        protected void LeftPageButton_Click(object sender, RoutedEventArgs e)
        {
            PageOfBoth--;
            if (PageOfBoth < 1)
            {
                PageOfBoth = 1;
            }
            OnBothPageNumberChange(PageOfBoth);
            RefreshPage(BaseNormalDomainNameListGrid, domainPingResults, PageOfBoth);
            RefreshPage(BaseAntiHijackDomainNameListGrid, domainHijackPingResults, PageOfBoth);
        }
        protected void RightPageButton_Click(object sender, RoutedEventArgs e)
        {
            PageOfBoth++;
            // The limit is the longer list's page count. For example, 3 normal pages and 1 hijack
            // page let PageOfBoth reach 3, with the hijack grid empty on pages 2 and 3.
            var max = Math.Max(TotalPageOfNormalLine, TotalPageOfHijackLine);
            if (PageOfBoth > max)
            {
                PageOfBoth = max;
            }
            OnBothPageNumberChange(PageOfBoth);
            RefreshPage(BaseNormalDomainNameListGrid, domainPingResults, PageOfBoth);
            RefreshPage(BaseAntiHijackDomainNameListGrid, domainHijackPingResults, PageOfBoth);
        }
    }
}
