/*
 * Shows the view model's ScanTypes in a spinner, inflating a new item_scan_type row for the
 * selected view and for each drop-down row. The base adapter gets a copy of ScanTypes at
 * construction and supplies Count. The row text is read from a fresh copy taken on every call.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.Model;
using SellOutApp.Core.ViewModels;

namespace SellOutApp.Droid.Views.Adapters
{
    public class ScanTypeAdapter : ArrayAdapter<string>
    {
        private readonly Activity context;
        private readonly HomeViewModel homeViewModel;

        /// <summary>
        /// Each access copies the view model's current ScanTypes into a new array.
        /// </summary>
        private string[] ScanTypes => homeViewModel.ScanTypes.ToArray();
        public ScanTypeAdapter(Activity context, int textViewResourceId,
            HomeViewModel homeViewModel) : base(context, textViewResourceId, homeViewModel.ScanTypes.ToArray())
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
            // The position indexes that fresh copy, not the base adapter's list.
            var item = ScanTypes[position];
            View customView = GetView(item); // Inflate the View

            return customView;
        }

        private View GetView(string? item)
        {
            View view = context.LayoutInflater.Inflate(Resource.Layout.item_scan_type, null);
            view.FindViewById<TextView>(Resource.Id.scan_type_name_text).Text = item;
            return view;
        }
    }
}
