/*
 * Shows the user's name and email in a settings row, copied from the bound item on each Bind; the
 * row has no click handling.
 */
using Android.Views;
using Android.Widget;
using SellOutApp.Core.ViewModels.Items;

namespace SellOutApp.Droid.Helpers.SettingsItemViewHolders
{
    public class UserInfoSettingsItem : SettingsItemViewHolder<SettingsUserInfoItemViewModel>
    {
        public TextView usernameTextView;
        public TextView emailTextView;

        public UserInfoSettingsItem(View itemView)
            : base(itemView)
        {
            usernameTextView = itemView.FindViewById<TextView>(Resource.Id.UsernameLabel);
            emailTextView = itemView.FindViewById<TextView>(Resource.Id.EmailLabel);
        }

        public override void Bind(SettingsUserInfoItemViewModel settingsUserInfo)
        {
            usernameTextView.Text = settingsUserInfo.Name;
            emailTextView.Text = settingsUserInfo.Email;
        }
    }
}
