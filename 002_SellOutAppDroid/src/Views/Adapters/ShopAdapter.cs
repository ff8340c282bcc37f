/*
 * Shows the view model's BrandShops in a spinner, labelling each row with the shop's ERP number
 * and name. Rows and Count come from the Shops field, which only NotifyDataSetChanged fills. The
 * array handed to the base constructor is not the one rows are read from.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.Model;
using SellOutApp.Core.ViewModels;

namespace SellOutApp.Droid.Views.Adapters
{
    public class ShopAdapter : ArrayAdapter<Shop>
    {
        private readonly Activity context;
        private readonly HomeViewModel homeViewModel;

        private Shop[] Shops;
        /// <summary>
        /// Stays 0 until NotifyDataSetChanged first fills Shops, so the spinner shows no rows
        /// before then.
        /// </summary>
        public override int Count => Shops?.Count() ?? 0;

        public ShopAdapter(Activity context, int textViewResourceId,
            HomeViewModel homeViewModel) : base(context, textViewResourceId, homeViewModel.BrandShops.ToArray())
        {
            this.context = context;
            this.homeViewModel = homeViewModel;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
           return ReturnShopViewForItem(position);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return ReturnShopViewForItem(position);
        }
        private View ReturnShopViewForItem(int position)
        {
            Shop item = Shops[position]; // Get the current item from Shops
            View customView = GetView(item); // Inflate the View

            return customView;
        }

        private View GetView(Shop? item)
        {
            View view = context.LayoutInflater.Inflate(Resource.Layout.item_shop, null);
            // An ERP number of 123 and a name of Main give "#123 - Main"; a blank or whitespace
            // ERP number gives just "Main".
            view.FindViewById<TextView>(Resource.Id.shop_name_text).Text = (string.IsNullOrWhiteSpace(item.ERPNumber) ? "" : "#" + item.ERPNumber + " - ") + item.Name;
            return view;
        }

        public override void NotifyDataSetChanged()
        {
            // Shops is refreshed before the base call, so the redraw that call triggers reads the
            // new count and items.
            Shops = homeViewModel.BrandShops.ToArray();
            base.NotifyDataSetChanged();
        }
    }
}
