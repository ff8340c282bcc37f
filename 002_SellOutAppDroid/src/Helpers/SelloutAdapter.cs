/*
 * Feeds Android RecyclerViews for the sell-out history and the settings list, holds warranty event
 * rows, and adds spacing and divider decorations. SelloutAdapter and SettingsAdapter read rows
 * from a view model held only through a weak reference. Holders look up their child views once,
 * and binding then only copies values and picks icons and colours per row. Clicks on a sell-out
 * row go back through the adapter to that row's command.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Commands;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels;
using SellOutApp.Core.ViewModels.Items;
using SellOutApp.Droid.Helpers.SettingsItemViewHolders;
using Brand = SellOutApp.Core.Services.Brand;

namespace SellOutApp.Droid.Helpers
{
    /// <summary>
    /// Renders SummaryViewModel.DisplayedItems, one SelloutViewHolder per row; count and rows are
    /// read live from the view model, so changes appear only once the list is notified.
    /// </summary>
    public class SelloutAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Weak, so the adapter does not keep the view model alive; see the ViewModel getter.
        /// </summary>
        private readonly WeakReference<SummaryViewModel> weakReference;
        /// <summary>
        /// Both colours are resolved from app resources once per adapter instance and reused for
        /// every row's sync text.
        /// </summary>
        private readonly Color materialGrey600Android = new Color(Application.Context.GetColor(Resource.Color.materialGrey600A));
        private readonly Color appleSystemRedAndroid = new Color(Application.Context.GetColor(Resource.Color.appleSystemRed));

        public SelloutAdapter(SummaryViewModel summaryViewModel)
        {
            weakReference = new WeakReference<SummaryViewModel>(summaryViewModel);
        }

        private SummaryViewModel ViewModel
        {
            get
            {
                // Yields null once the view model has been collected, and every member below
                // dereferences it, so the view model must outlive the adapter's use.
                weakReference.TryGetTarget(out var viewModel);
                return viewModel;
            }
        }
        
        public override int ItemCount => ViewModel.DisplayedItems.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every holder comes from OnCreateViewHolder, which only builds SelloutViewHolder, so
            // this cast holds.
            var selloutHolder = holder as SelloutViewHolder;
            // ElementAt throws for a position outside DisplayedItems; a null entry returns early
            // and leaves the recycled holder showing its previous row.
            var item = ViewModel.DisplayedItems?.ElementAt(position);
            if (item == null)
                return;

            SetImageForEan(selloutHolder.Image, item);

            selloutHolder.SerialTextView.Text = item.ReferenceOrEan;

            selloutHolder.WatchNumberTextView.Text = item.WatchNumber;

            // Minor
            selloutHolder.CardIdTextView.Text = item.CardId;
            selloutHolder.CardIdTextView.Visibility = item.IsCardIdVisible ? ViewStates.Visible : ViewStates.Gone;
            selloutHolder.NatForTextView.Text = item.ClientNationality?.Translate();
            // Nationality is shown only when the app brand setting is Dralalin, regardless of the
            // item's watch brand.
            selloutHolder.NatForTextView.Visibility = (SettingsWrapper.Brand == Brand.Dralalin) ? ViewStates.Visible : ViewStates.Gone;

            selloutHolder.ShopNameTextView.Text = item.ShopName;
            // An empty or null shop name collapses the view with Gone, so it takes no space in the
            // row.
            selloutHolder.ShopNameTextView.Visibility = string.IsNullOrEmpty(item.ShopName) ? ViewStates.Gone : ViewStates.Visible;

            selloutHolder.ScanDateTextView.Text = item.ScanTimeString;
            SetSellOutType(selloutHolder.SellOutTypeImage, item);

            // Each listed status sets text, colour and visibility together, because a recycled
            // holder may still carry another row's values. For example ErrorConflict shows the
            // translated History.ItemSyncError in appleSystemRed, while Syncing shows
            // History.InProgress in materialGrey600.
            switch (item.Status)
            {
                case SyncStatus.ErrorGeneric:
                case SyncStatus.ErrorNotAuthorized:
                case SyncStatus.ErrorConflict:
                    selloutHolder.SyncTextView.Text = "History.ItemSyncError".Translate();
                    selloutHolder.SyncTextView.SetTextColor(appleSystemRedAndroid);
                    selloutHolder.SyncTextView.Visibility = ViewStates.Visible;
                    break;
                    
                case SyncStatus.ErrorNotResolvable:
                    selloutHolder.SyncTextView.Text = "History.InvalidReference".Translate();
                    selloutHolder.SyncTextView.SetTextColor(appleSystemRedAndroid);
                    selloutHolder.SyncTextView.Visibility = ViewStates.Visible;
                    break;
                    
                case SyncStatus.PendingValidation:
                    selloutHolder.SyncTextView.Text = "History.ItemPendingValidation".Translate();
                    selloutHolder.SyncTextView.SetTextColor(materialGrey600Android);
                    selloutHolder.SyncTextView.Visibility = ViewStates.Visible;
                    break;
                    
                case SyncStatus.Syncing:
                    selloutHolder.SyncTextView.Text = "History.InProgress".Translate();
                    selloutHolder.SyncTextView.SetTextColor(materialGrey600Android);
                    selloutHolder.SyncTextView.Visibility = ViewStates.Visible;
                    break;
                    
                // Pending and Sent hide the sync line; a status not listed here leaves whatever
                // the recycled holder last showed.
                case SyncStatus.Pending:
                case SyncStatus.Sent:
                    selloutHolder.SyncTextView.Visibility = ViewStates.Gone;
                    break;
            }
        }
        
        /// <summary>
        /// Picks the product thumbnail from the item's watch brand; each listed brand has its own
        /// drawable and any other value falls back to the default thumbnail. The image is set on
        /// every bind, so recycled rows never keep an old picture.
        /// </summary>
        private void SetImageForEan(ImageView imageView, ScanItemViewModel item)
        {
            var imageResourceId = item.WatchBrand switch
            {
                Brand.Dralalin => Resource.Drawable.dralalinProductThumb,
                Brand.Dorvera => Resource.Drawable.dorveraProductThumb,
                Brand.Omega => Resource.Drawable.OmegaProductThumb,
                Brand.Syrarex => Resource.Drawable.rallavelProductThumb,
                Brand.Evbelor => Resource.Drawable.cylenoProductThumb,
                Brand.Dortanor => Resource.Drawable.swatchProductThumb,
                Brand.Hamilton => Resource.Drawable.welvebexProductThumb,
                _ => Resource.Drawable.defaultProductThumb,
            };
            imageView.SetImageResource(imageResourceId);
        }

        private void SetSellOutType(ImageView imageView, ScanItemViewModel item)
        {
            if (item.IsSale)
            {
                imageView.SetImageResource(Resource.Drawable.sale);
            }
            else
            {
                imageView.SetImageResource(Resource.Drawable.upload_cloud);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            // attachToRoot is false because the RecyclerView adds the view itself; passing parent
            // still lets the layout's size parameters resolve against it.
            var holder = inflater.Inflate(Resource.Layout.item_serial_code_in_history, parent, false);

            // viewType is ignored since this adapter has a single row layout; the click callback
            // is wired once per holder, not per bind.
            return new SelloutViewHolder(holder, OnClick);
        }

        /// <summary>
        /// Gets the holder's layout position at click time, looks that row up in the current
        /// DisplayedItems and runs its ShowChoiceCommand with no parameter.
        /// </summary>
        private void OnClick(int position)
        {
            IMvxCommand item = ViewModel.DisplayedItems.ElementAt(position).ShowChoiceCommand;
            item.Execute();
        }
    }

    public class WarrantyEventViewHolder : RecyclerView.ViewHolder
    {
        public ImageView EventIcon { get; private set; }

        public TextView EventType { get; private set; }

        public TextView POS { get; private set; }

        public TextView SalesOrg { get; private set; }

        public TextView Date { get; private set; }

        public WarrantyEventViewHolder(View view) : base(view)
        {
            EventIcon = view.FindViewById<ImageView>(Resource.Id.eventIcon);
            EventType = view.FindViewById<TextView>(Resource.Id.eventType);
            POS = view.FindViewById<TextView>(Resource.Id.pos);
            SalesOrg = view.FindViewById<TextView>(Resource.Id.salesOrg);
            Date = view.FindViewById<TextView>(Resource.Id.date);
        }
    }

    public class SelloutViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; }
        public TextView SerialTextView { get; }        
        public TextView WatchNumberTextView { get; }
        public TextView CardIdTextView { get; }
        public TextView NatForTextView { get; }
        public TextView ShopNameTextView { get; }
        public TextView ScanDateTextView { get; }
        public TextView SyncTextView { get; }
        public ImageView SellOutTypeImage { get; }
        
        public SelloutViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Image = itemView.FindViewById<ImageView>(Resource.Id.productImage);
            SerialTextView = itemView.FindViewById<TextView>(Resource.Id.serial);
            WatchNumberTextView = itemView.FindViewById<TextView>(Resource.Id.watch_number);
            CardIdTextView = itemView.FindViewById<TextView>(Resource.Id.card_id);
            NatForTextView = itemView.FindViewById<TextView>(Resource.Id.nat_for);
            ShopNameTextView = itemView.FindViewById<TextView>(Resource.Id.client_store_name);
            ScanDateTextView = itemView.FindViewById<TextView>(Resource.Id.scanDate);
            SyncTextView = itemView.FindViewById<TextView>(Resource.Id.syncTextView);
            SellOutTypeImage = itemView.FindViewById<ImageView>(Resource.Id.productStatusIcon);
            
            // Reports LayoutPosition at click time, not the position at creation, so a recycled
            // holder opens the row it currently shows.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }

    /// <summary>
    /// Renders SettingsViewModel.SectionViewModels with three layouts chosen by each item's runtime
    /// type; GetItemViewType, OnCreateViewHolder and OnBindViewHolder must agree on that mapping.
    /// </summary>
    public class SettingsAdapter : RecyclerView.Adapter
    {
        public const int TYPE_SECTION = 1;
        public const int TYPE_USERINFO = 2;
        public const int TYPE_SHOP = 3;

        private readonly WeakReference<SettingsViewModel> weakReference;

        private SettingsViewModel ViewModel
        {
            get
            {
                weakReference.TryGetTarget(out var viewModel);
                return viewModel;
            }
        }

        public SettingsAdapter(SettingsViewModel settingsViewModel)
        {
            weakReference = new WeakReference<SettingsViewModel>(settingsViewModel);
        }

        /// <summary>
        /// A null SectionViewModels counts as 0 rows; Count() may enumerate the whole sequence on
        /// each call.
        /// </summary>
        public override int ItemCount => ViewModel.SectionViewModels?.Count() ?? 0;

        /// <summary>
        /// The first matching check wins, so order matters for any item that is an instance of more
        /// than one of these types. Anything else, a null item included, yields 0.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = ViewModel.SectionViewModels?.ElementAt(position);

            if (item is SettingsUserInfoItemViewModel)
                return TYPE_USERINFO;

            if (item is SettingsItemViewModel)
                return TYPE_SECTION;

            if (item is SettingsShopItemViewModel)
                return TYPE_SHOP;

            return 0;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);

            // View type 0, from an item of no known type, throws here instead of producing a blank
            // row.
            return viewType switch
            {
                TYPE_SECTION => new SectionSettingsItem(inflater.Inflate(Resource.Layout.item_scan_section_settings, parent, false)),
                TYPE_USERINFO => new UserInfoSettingsItem(inflater.Inflate(Resource.Layout.item_user_info_settings, parent, false)),
                TYPE_SHOP => new ShopSettingsItem(inflater.Inflate(Resource.Layout.item_shop_settings, parent, false)),
                _ => throw new Exception("Unknown SettingsItem type"),
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Cases follow GetItemViewType's order so each item reaches the holder type created
            // for it; an item matching no case is left unbound.
            switch (ViewModel.SectionViewModels.ElementAt(position))
            {
                case SettingsUserInfoItemViewModel settingsUserInfoItemViewModel:
                    var userInfoViewHolder = holder as UserInfoSettingsItem;
                    userInfoViewHolder.Bind(settingsUserInfoItemViewModel);
                    break;

                case SettingsItemViewModel settingsItemViewModel:
                    var sectionViewHolder = holder as SectionSettingsItem;
                    sectionViewHolder.Bind(settingsItemViewModel);
                    break;

                case SettingsShopItemViewModel settingsShopItemViewModel:
                    var shopViewHolder = holder as ShopSettingsItem;
                    shopViewHolder.Bind(settingsShopItemViewModel);
                    break;
            }
        }
    }

    /// <summary>
    /// Adds space above a settings row only where a run of rows of one view type begins. For types
    /// 2,1,1,3 the rows at positions 0, 1 and 3 get the space and position 2 does not.
    /// </summary>
    public class VerticalSpaceItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int verticalSpaceHeight;

        public VerticalSpaceItemDecoration(int verticalSpaceHeight)
        {
            this.verticalSpaceHeight = verticalSpaceHeight;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            int itemPosition = parent.GetChildAdapterPosition(view);
            // The cast ties this decoration to lists backed by SettingsAdapter; any other adapter
            // throws InvalidCastException.
            var adapter = (SettingsAdapter)parent.GetAdapter();

            //  Only add the top margin if the item is the very first item, or if the previous item is a different type
            if (itemPosition == 0 || adapter.GetItemViewType(itemPosition) != adapter.GetItemViewType(itemPosition - 1))
            {
                outRect.Top = verticalSpaceHeight;
            }
        }
    }

    /// <summary>
    /// Draws a divider drawable across the list's padded width above and below every visible child,
    /// on top of item content; it adds no item offsets, so the lines take no layout space.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Android.Graphics.Drawables.Drawable divider;

        public DividerItemDecoration(Android.Content.Context context)
        {
            divider = context.GetDrawable(Resource.Drawable.line_divider);
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;

            int childCount = parent.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                View child = parent.GetChildAt(i);
                var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
                DrawTop(c, child, layoutParams, left, right);
                DrawBottom(c, child, layoutParams, left, right);
            }
        }

        /// <summary>
        /// With a 2-pixel divider, zero margins and a child ending at y=100, this line covers 100
        /// to 102, while the next child starting at 100 gets its top line from 98 to 100.
        /// </summary>
        private void DrawBottom(Canvas c, View child, RecyclerView.LayoutParams layoutParams, int left, int right)
        {
            int top = child.Bottom + layoutParams.BottomMargin;
            int bottom = top + divider.IntrinsicHeight;

            divider.SetBounds(left, top, right, bottom);
            divider.Draw(c);
        }

        /// <summary>
        /// Ends just above the child's top margin and grows upward by the divider's intrinsic
        /// height.
        /// </summary>
        private void DrawTop(Canvas c, View child, RecyclerView.LayoutParams layoutParams, int left, int right)
        {
            int bottom = child.Top - layoutParams.TopMargin;
            int top = bottom - divider.IntrinsicHeight;

            divider.SetBounds(left, top, right, bottom);
            divider.Draw(c);
        }
    }
}
