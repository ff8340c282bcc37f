/*
 * Shows a three-button alert on the current activity: OK runs the caller's action with the given
 * parameter, Details opens a second dialog holding the details text, and Cancel only closes the
 * alert. Back in the details dialog shows the first alert again.
 */
using Android.App;
using Android.Content;
using SellOutApp.Core.Services;
using SellOutApp.Core.Helpers;
using Xamarin.Essentials;

namespace SellOutApp.Droid.Services
{
    public class AlertService : IAlertService
    {
        public void AlertWithDetails(string title,
                                     string message,
                                     string details,
                                     string okText,
                                     IAlertService.OkAction okAction,
                                     object parameter = null)
        {
            var alertWithDetailsDialog = new AlertDialog.Builder(Platform.CurrentActivity);
            alertWithDetailsDialog.SetTitle(title);
            alertWithDetailsDialog.SetMessage(message);
            alertWithDetailsDialog.SetPositiveButton(okText, (sender, args) => { okAction?.Invoke(parameter); });

            // invoking detail popup
            alertWithDetailsDialog.SetNeutralButton(Utils.Translate("Global.Details"), (sender, args) =>
            {
                // The outer sender is the alert that raised the Details click and has closed by
                // then, so Back shows it again; nothing happens if the sender is not an
                // AlertDialog.
                void BackButtonOnClick(object sender2, DialogClickEventArgs args2) => (sender as AlertDialog)?.Show();

                var detailsDialog = new AlertDialog.Builder(Platform.CurrentActivity);
                detailsDialog.SetTitle(title);
                detailsDialog.SetMessage(details);
                detailsDialog.SetNegativeButton(Utils.Translate("Global.Back"), BackButtonOnClick);
                detailsDialog.Create().Show();
            });

            alertWithDetailsDialog.SetNegativeButton(Utils.Translate("Global.Cancel"), (sender, args) => {});

            alertWithDetailsDialog.Create().Show();
        }
    }
}
