// Stand-in for the Android support library's RecyclerView (Android.Support.V7.Widget): an adapter
// creates and binds one ViewHolder per item, whose item views become the children; decorations
// get their offsets and draw calls; plus the linear layout manager and CardView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>
    /// Binds every item (nothing scrolls). Binding is a "layout": it runs after the current UI work
    /// once an adapter and a layout manager are set, and again after each NotifyDataSetChanged;
    /// holders are reused by view type, as recycled holders are on Android.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int Vertical = 1;
        public const int Horizontal = 0;

        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly State state = new State();
        bool layoutPending;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The defStyle argument is ignored here, whereas Android applies it as the default style.
        /// </summary>
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }

        public bool HasFixedSize { get; private set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public virtual void SetAdapter(Adapter adapter)
        {
            this.adapter?.Detach(this);
            this.adapter = adapter;
            adapter?.Attach(this);
            holders.Clear();
            RemoveAllViews();
            RequestItemLayout();
        }

        public Adapter GetAdapter() => adapter;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            if (layout != null) layout.RecyclerView = this;
            RequestItemLayout();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        public void AddItemDecoration(ItemDecoration decor) { decorations.Add(decor); RequestItemLayout(); }
        public void AddItemDecoration(ItemDecoration decor, int index) { decorations.Insert(index < 0 ? decorations.Count : index, decor); RequestItemLayout(); }
        public void RemoveItemDecoration(ItemDecoration decor) { decorations.Remove(decor); RequestItemLayout(); }
        public int ItemDecorationCount => decorations.Count;

        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h.ItemView == child);
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        public int GetChildLayoutPosition(View child) => GetChildViewHolder(child)?.LayoutPosition ?? NoPosition;
        public ViewHolder FindViewHolderForAdapterPosition(int position) => holders.FirstOrDefault(h => h.AdapterPosition == position);
        public ViewHolder FindViewHolderForLayoutPosition(int position) => holders.FirstOrDefault(h => h.LayoutPosition == position);

        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        internal void RequestItemLayout()
        {
            if (layoutPending) return;
            layoutPending = true;
            // Android creates and binds holders during its measure and layout passes, and only for
            // items in the viewport. Here the work is posted to the looper instead, and a call to
            // LayoutItems before it runs clears the flag so the posted pass does nothing.
            Looper.Post(() => { if (layoutPending) LayoutItems(); });
        }

        /// <summary>Creates/binds a holder per item now (the device calls it to be sure the list is current).</summary>
        public void Layout() => LayoutItems();

        public void LayoutItems()
        {
            layoutPending = false;
            if (adapter == null) return;
            if (layoutManager == null)
            {
                Log.Warn("RecyclerView", "No layout manager attached; skipping layout");
                return;
            }
            var pool = holders.ToList();
            holders.Clear();
            RemoveAllViews();
            var count = adapter.ItemCount;
            state.ItemCount = count;
            for (int i = 0; i < count; i++)
            {
                var type = adapter.GetItemViewType(i);
                var holder = pool.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null) pool.Remove(holder);
                else
                {
                    holder = adapter.OnCreateViewHolder(this, type)
                        ?? throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
                    holder.ItemViewType = type;
                }
                holder.LayoutPosition = holder.AdapterPosition = i;
                holder.ItemId = adapter.GetItemId(i);
                if (!(holder.ItemView.LayoutParameters is LayoutParams))
                    holder.ItemView.LayoutParameters = holder.ItemView.LayoutParameters == null
                        ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                        : new LayoutParams(holder.ItemView.LayoutParameters);
                holders.Add(holder);
                (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                adapter.OnBindViewHolder(holder, i);
            }
            foreach (var old in pool) adapter.OnViewRecycled(old);

            foreach (var child in Children)
                foreach (var d in decorations)
                {
                    // Each decoration's offsets replace the previous one's in this stub, whereas
                    // Android adds up the offsets of all decorations.
                    var offsets = new Rect();
                    d.GetItemOffsets(offsets, child, this, state);
                    ((LayoutParams)child.LayoutParameters).DecorInsets = offsets;
                }
            // The decorations draw onto a throwaway bitmap once per layout, so nothing they draw
            // reaches the screen. Android calls them with the view's own canvas on every draw.
            if (decorations.Count > 0)
                using (var canvas = new Canvas(Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Bitmap.Config.Argb8888)))
                    foreach (var d in decorations)
                    {
                        d.OnDraw(canvas, this, state);
                        d.OnDrawOver(canvas, this, state);
                    }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> attached = new List<RecyclerView>();

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds { get; set; }
            public virtual void OnViewRecycled(ViewHolder holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            internal void Attach(RecyclerView rv) { attached.Add(rv); OnAttachedToRecyclerView(rv); }
            internal void Detach(RecyclerView rv) { attached.Remove(rv); OnDetachedFromRecyclerView(rv); }

            public void NotifyDataSetChanged() { foreach (var rv in attached.ToArray()) rv.RequestItemLayout(); }
            /// <summary>
            /// Every item-level notification rebinds the whole list here. Android updates only the
            /// affected positions and animates the change.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
            public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => NotifyDataSetChanged();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }
            public int LayoutPosition { get; internal set; } = NoPosition;
            public int AdapterPosition { get; internal set; } = NoPosition;
            public int Position => LayoutPosition;
            public int ItemViewType { get; internal set; }
            public long ItemId { get; internal set; } = NoPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public RecyclerView RecyclerView { get; internal set; }
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public virtual bool CanScrollVertically() => false;
            public virtual bool CanScrollHorizontally() => false;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) => outRect.Set(0, 0, 0, 0);
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            /// <summary>The offsets the decorations gave this item.</summary>
            public Rect DecorInsets { get; internal set; } = new Rect();
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        /// <summary>
        /// Every item counts as visible in this stub, so the first position is 0 and the last is
        /// ItemCount - 1 (or -1 when the list is empty). Android reports only what is on screen.
        /// </summary>
        public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        public int FindLastVisibleItemPosition() => ItemCount - 1;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// The span count is only stored; items are laid out as a single list, unlike Android's
        /// grid.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Radius and CardElevation are only stored; no rounded corners or shadow are drawn, unlike
        /// Android's CardView.
        /// </summary>
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public void SetCardBackgroundColor(Color color) => SetBackgroundColor(color);
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Stand-in for the support library's ContextCompat.</summary>
    public static class ContextCompat
    {
        /// <summary>Set by whoever plays the permission system; unset, every permission is granted.</summary>
        public static Func<string, Android.Content.PM.Permission> PermissionChecker { get; set; }

        /// <summary>A 0 or unknown id throws Resources.NotFoundException, as on Android.</summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static int GetColor(Context context, int id) => context.GetColor(id).ToArgb();
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
            => PermissionChecker?.Invoke(permission) ?? Android.Content.PM.Permission.Granted;
    }
}
