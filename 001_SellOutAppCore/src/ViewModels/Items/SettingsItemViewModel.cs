/*
 * Settings list entry pairing a fixed title with the command to run when chosen; both are set once
 * in the constructor.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.ViewModels.Items
{
    public class SettingsItemViewModel : MvxNotifyPropertyChanged, ISettingItem
    {
        public SettingsItemViewModel(string title, IMvxCommand command)
        {
            Title = title;
            Command = command;
        }

        public string Title { get; }

        public IMvxCommand Command { get; }
    }
}
