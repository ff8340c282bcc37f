namespace SellOutApp.Core.Services
{
    /// <summary>
    /// Alerts the platform shows beyond what the dialogs library offers.
    /// </summary>
    public interface IAlertService
    {
        /// <summary>
        /// Run by the OK button with the parameter given to AlertWithDetails.
        /// </summary>
        delegate void OkAction(object parameter);

        /// <summary>
        /// An alert with OK, Details (shows details in a second dialog) and Cancel.
        /// </summary>
        void AlertWithDetails(string title, string message, string details, string okText, OkAction okAction, object parameter = null);
    }
}
