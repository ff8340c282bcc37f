/*
 * Lists, for a spinner, the strings that MetadataHelper.GetAllValues returns for enum T, and hands
 * them to the base adapter once at construction. The selected view and each drop-down row are
 * built by the same helper. It inflates a new item_enum_default row on every call and ignores
 * convertView and parent.
 */
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels;

namespace SellOutApp.Droid.Views.Adapters
{
    public class EnumAdapter<T> : ArrayAdapter<string> where T : System.Enum
    {
        private readonly Activity context;
        private readonly HomeViewModel homeViewModel;

        public EnumAdapter(Activity context, int textViewResourceId,
            HomeViewModel homeViewModel) : base(context, textViewResourceId, MetadataHelper.GetAllValues<T>().ToArray())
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
            // GetItem reads from the array given to the base constructor, so the list stays as it
            // was when the adapter was built.
            var item = this.GetItem(position);
            var customView = GetView(item); // Inflate the View

            return customView;
        }

        private View GetView(string? item)
        {
            // Inflating with a null root means the layout parameters on the row's root element are
            // not applied against the parent.
            var view = context.LayoutInflater.Inflate(Resource.Layout.item_enum_default, null);
            view.FindViewById<TextView>(Resource.Id.reject_reason_text).Text = item;
            return view;
        }
       
    }
}
