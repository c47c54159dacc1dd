using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRia.Form
{
    /// <summary>
    /// Base of the row panels that show one ping result each. A row that holds a result opens its
    /// domain in the browser when clicked.
    /// </summary>
    public abstract class DomainItemPanel : UserControl
    {
        /// <summary>
        /// The result shown in this row; RefreshPage clears it when the row is hidden.
        /// </summary>
        public PingResult DomainPingResult { get; set; }

        protected DomainItemPanel()
        {
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        public abstract void Refresh(PingResult pingResult);

        /// <summary>
        /// The text an Error row shows: the post's own message when it has one, else a connection
        /// failure.
        /// </summary>
        protected string GetPingErrorMessage(PingResult pingResult)
        {
            var errorMessage = pingResult.PostResult?.ErrorMessage;
            return string.IsNullOrEmpty(errorMessage) ? "连接失败" : errorMessage;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DomainPingResult != null)
            {
                OSHelper.OpenUrl($"https://{DomainPingResult.DomainName}");
            }
        }
    }
}
