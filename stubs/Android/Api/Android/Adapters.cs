// Stand-in for Android.Widget's adapters and adapter views of Mono.Android: BaseAdapter,
// ArrayAdapter(<T>), AdapterView with its selection events, Spinner (shows the selected item's
// view; selection changes are reported after layout, as on Android) and ListView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }


    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter() { }

        public abstract int Count { get; }
        public abstract object GetItem(int position);
        /// <summary>
        /// Returns the position as the id here, whereas in Android's BaseAdapter GetItemId is
        /// abstract, so each subclass has to supply it.
        /// </summary>
        public virtual long GetItemId(int position) => position;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;

        public void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
        public void UnregisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Remove(observer); }

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] list;
            lock (observers) list = observers.ToArray();
            foreach (var o in list) o.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            DataSetObserver[] list;
            lock (observers) list = observers.ToArray();
            foreach (var o in list) o.OnInvalidated();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override object GetItem(int position) => this[position];
    }

    /// <summary>Shows each item's text in a TextView inflated from a layout.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> Items;
        readonly Context context;
        readonly int resource;
        readonly int textViewResourceId;
        int dropDownResource;

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IEnumerable<object> objects)
        {
            this.context = context;
            this.resource = dropDownResource = resource;
            this.textViewResourceId = textViewResourceId;
            // The items are copied into a growable list, and a null source gives an empty adapter.
            // Android's ArrayAdapter wraps a given array with Arrays.asList, so there Add, Insert
            // or Remove on an array-built adapter throw UnsupportedOperationException, and a null
            // array fails.
            Items = objects?.ToList() ?? new List<object>();
        }

        public Context Context => context;
        public bool NotifyOnChange { get; set; } = true;

        public override int Count => Items.Count;
        public override object GetItem(int position) => Items[position];
        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, dropDownResource);

        View CreateViewFromResource(int position, View convertView, ViewGroup parent, int layout)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
            var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (text == null) throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = Items[position]?.ToString() ?? "";
            return view;
        }

        protected void Changed() { if (NotifyOnChange) NotifyDataSetChanged(); }
        public void Clear() { Items.Clear(); Changed(); }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource, 0, null) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects?.Cast<object>()) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects?.Cast<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects?.Cast<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects?.Cast<object>()) { }

        public new T GetItem(int position) => (T)Items[position];
        public int GetPosition(T item) => Items.IndexOf(item);
        public void Add(T item) { Items.Add(item); Changed(); }
        public void AddAll(IEnumerable<T> items) { Items.AddRange(items.Cast<object>()); Changed(); }
        public void Insert(T item, int index) { Items.Insert(index, item); Changed(); }
        public void Remove(T item) { Items.Remove(item); Changed(); }
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public abstract IAdapter RawAdapter { get; }
        public int Count => RawAdapter?.Count ?? 0;
        public int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public long SelectedItemId => SelectedItemPosition >= 0 ? RawAdapter.GetItemId(SelectedItemPosition) : long.MinValue;
        public object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItem(SelectedItemPosition) : null;
        public virtual View SelectedView => null;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        protected void FireItemSelected(int position)
        {
            if (position >= 0)
            {
                var view = SelectedView;
                var id = RawAdapter.GetItemId(position);
                OnItemSelectedListener?.OnItemSelected(this, view, position, id);
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
            }
            else
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
            }
        }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    /// <summary>
    /// Shows the selected item's view (its only child). Setting an adapter selects item 0; the
    /// selection is reported (ItemSelected) after the current UI work, once per change, as
    /// Android reports it after layout.
    /// </summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;
        readonly Observer observer;
        int reportedPosition = InvalidPosition;
        bool checkPending;

        public Spinner(Context context) : base(context) { observer = new Observer(this); }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }
        /// <summary>
        /// defStyleAttr is ignored here, whereas Android uses it to pick the spinner's default
        /// style attributes.
        /// </summary>
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public override IAdapter RawAdapter => adapter;

        public virtual ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                reportedPosition = InvalidPosition;
                SelectedItemPosition = Count > 0 ? 0 : InvalidPosition;
                Refresh();
                ScheduleCheck();
            }
        }

        public override View SelectedView => GetChildAt(0);

        public string Prompt { get; set; }

        public void SetSelection(int position) => SetSelection(position, false);

        /// <summary>
        /// The animate flag is ignored here, whereas Android's AbsSpinner uses it to animate the
        /// move to the new item.
        /// </summary>
        public void SetSelection(int position, bool animate)
        {
            if (position < 0 || position >= Count) return;
            SelectedItemPosition = position;
            Refresh();
            ScheduleCheck();
        }

        /// <summary>The person picks item N from the drop-down: selected and reported now.</summary>
        public bool Pick(int position)
        {
            if (!IsShown || !Enabled || position < 0 || position >= Count) return false;
            SelectedItemPosition = position;
            Refresh();
            CheckSelectionChanged();
            return true;
        }

        /// <summary>The drop-down's item views (built now, for showing the list).</summary>
        public IReadOnlyList<View> DropDownViews()
            => Enumerable.Range(0, Count).Select(i => adapter.GetDropDownView(i, null, this)).ToArray();

        void DataChanged()
        {
            var count = Count;
            if (count == 0) SelectedItemPosition = InvalidPosition;
            else if (SelectedItemPosition >= count) SelectedItemPosition = count - 1;
            else if (SelectedItemPosition < 0) SelectedItemPosition = 0;
            Refresh();
            ScheduleCheck();
        }

        void Refresh()
        {
            RemoveAllViews();
            if (adapter == null || SelectedItemPosition < 0) return;
            var view = adapter.GetView(SelectedItemPosition, null, this);
            if (view == null) return;
            (view.Parent as ViewGroup)?.RemoveView(view);
            AddView(view);
        }

        void ScheduleCheck()
        {
            if (checkPending) return;
            checkPending = true;
            Android.OS.Looper.Post(CheckSelectionChanged);
        }

        void CheckSelectionChanged()
        {
            checkPending = false;
            if (SelectedItemPosition == reportedPosition) return;
            reportedPosition = SelectedItemPosition;
            FireItemSelected(SelectedItemPosition);
        }

        sealed class Observer : DataSetObserver
        {
            readonly Spinner owner;
            public Observer(Spinner owner) { this.owner = owner; }
            public override void OnChanged() => owner.DataChanged();
            /// <summary>
            /// Invalidation is handled like a change here, so the selection is kept and clamped,
            /// whereas Android's AdapterView resets the selection to InvalidPosition when the data
            /// is invalidated.
            /// </summary>
            public override void OnInvalidated() => owner.DataChanged();
        }
    }
}
