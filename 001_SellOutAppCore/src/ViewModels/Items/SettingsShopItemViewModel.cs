/*
 * Settings list entry for one shop; it holds only a weak reference to its owning
 * SettingsViewModel, so the item does not keep that screen alive.
 */
using MvvmCross.ViewModels;
using SellOutApp.Core.Model;
using System;

namespace SellOutApp.Core.ViewModels.Items
{
    public class SettingsShopItemViewModel : MvxNotifyPropertyChanged, ISettingItem
    {
        readonly WeakReference<SettingsViewModel> vm;

        public SettingsViewModel SettingsViewModel
        {
            get
            {
                SettingsViewModel settingsViewModel;
                // Yields null once the owner has been garbage-collected.
                vm.TryGetTarget(out settingsViewModel);
                return settingsViewModel;
            }
        }

        public SettingsShopItemViewModel(SettingsViewModel owner, Shop shop)
        {
            vm = new WeakReference<SettingsViewModel>(owner);
            Shop = shop;
        }

        public Shop Shop { get; private set; }
        /// <summary>
        /// Adds the "#ERPNumber - " prefix only when ERPNumber has text: ERPNumber "12" and Name
        /// "Main" give "#12 - Main", a blank ERPNumber gives "Main".
        /// </summary>
        public string Title => $"{(string.IsNullOrWhiteSpace(Shop.ERPNumber) ? "" : $"#{Shop.ERPNumber} - ")}{Shop.Name}";
        public Model.Brand ShopBrand => Shop.Brand;
    }
}
