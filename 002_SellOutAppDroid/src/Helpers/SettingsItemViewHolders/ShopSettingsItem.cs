/*
 * View holder for one shop row in settings: it shows the shop's brand logo and title, and a tap on
 * the unpair icon runs the settings view model's ShowUnpairChoiceCommand for that shop.
 */
using System;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.ViewModels.Items;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Helpers.SettingsItemViewHolders;

namespace SellOutApp.Droid.Helpers.SettingsItemViewHolders
{
    public class ShopSettingsItem : SettingsItemViewHolder<SettingsShopItemViewModel>
    {
        ImageView brandLogoImageView;
        TextView nameTextView;
        ImageView unpairImageView;
        SettingsShopItemViewModel settingsShop;

        public ShopSettingsItem(View itemView) : base(itemView)
        {
            brandLogoImageView = itemView.FindViewById<ImageView>(Resource.Id.settingsShopBrandLogo);
            nameTextView = itemView.FindViewById<TextView>(Resource.Id.settingsShopNameTextView);
            unpairImageView = itemView.FindViewById<ImageView>(Resource.Id.settingsShopUnpairImageView);
        }

        public override void Bind(SettingsShopItemViewModel settingsShop)
        {
            // The field is replaced on each bind, so a recycled holder acts on the shop it
            // currently shows.
            this.settingsShop = settingsShop;
            brandLogoImageView.SetImageResource(BrandLogo(settingsShop.ShopBrand));
            nameTextView.Text = settingsShop.Title;
            // Removing before adding keeps exactly one handler on the icon, however many times the
            // holder is rebound.
            unpairImageView.Click -= UnpairShop;
            unpairImageView.Click += UnpairShop;
        }

        /// <summary>
        /// Maps brand codes "001" to "007" to their drawables; any other code returns 0, which
        /// names no resource.
        /// </summary>
        static int BrandLogo(Core.Model.Brand brand)
        {
            switch (brand.Code)
            {

                case "001":
                    return Resource.Drawable.fenlario;
                case "002":
                    return Resource.Drawable.syrorix;
                case "003":
                    return Resource.Drawable.cytador;
                case "004":
                    return Resource.Drawable.alleren;
                case "005":
                    return Resource.Drawable.garrarix;
                case "006":
                    return Resource.Drawable.jaltaria;
                case "007":
                    return Resource.Drawable.jabradirect;
                default:
                    return default;
            }
        }

        public void UnpairShop(object sender, EventArgs e)
        {
            // The Shop of the most recently bound item is passed as the command parameter.
            settingsShop.SettingsViewModel.ShowUnpairChoiceCommand.Execute(settingsShop.Shop);
        }
    }
}
