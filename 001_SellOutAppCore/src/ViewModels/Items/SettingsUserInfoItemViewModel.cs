/*
 * Settings list entry showing a user's name and email, both fixed at construction with no change
 * notifications.
 */
using MvvmCross.ViewModels;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.ViewModels.Items
{
    public class SettingsUserInfoItemViewModel : MvxNotifyPropertyChanged, ISettingItem
    {
        public SettingsUserInfoItemViewModel(string name, string email)
        {
            Name = name;
            Email = email;
        }

        public string Name { get; }
        
        public string Email { get; }
    }
}
