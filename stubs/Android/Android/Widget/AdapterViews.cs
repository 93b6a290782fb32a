// Stand-in for Android.Widget adapters and adapter views of Xamarin.Android: BaseAdapter, ArrayAdapter, ListView, Spinner (item views made by the adapter, item clicks, selection, empty view).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Emulation;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;

        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }

        public virtual void NotifyDataSetChanged()
        {
            List<DataSetObserver> observers;
            lock (_observers) observers = _observers.ToList();
            foreach (var o in observers) o.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            List<DataSetObserver> observers;
            lock (_observers) observers = _observers.ToList();
            foreach (var o in observers) o.OnInvalidated();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = this[position];
            return item as Java.Lang.Object ?? new Java.Lang.JavaObjectWrapper(item);
        }
    }

    /// <summary>Shows strings (or objects' ToString) in a layout's text view (android.R.id.text1 or its first TextView).</summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly List<object> _items;
        private readonly int _resource;
        private int _dropDownResource;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, new List<object>()) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<Java.Lang.Object> objects) : this(context, textViewResourceId, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int textViewResourceId, Java.Lang.Object[] objects) : this(context, textViewResourceId, objects.Cast<object>().ToList()) { }

        internal ArrayAdapter(Context context, int resource, List<object> items)
        {
            Context = context;
            _resource = resource;
            _dropDownResource = resource;
            _items = items;
        }

        public Context Context { get; }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            return new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId).Cast<object>().ToList());
        }

        internal static ArrayAdapter FromStrings(Context context, IEnumerable<string> items, int resource)
        {
            return new ArrayAdapter(context, resource, items.Cast<object>().ToList());
        }

        public void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        public override int Count => _items.Count;
        public override Java.Lang.Object GetItem(int position) => _items[position] as Java.Lang.Object ?? new Java.Lang.JavaObjectWrapper(_items[position]);
        public override long GetItemId(int position) => position;
        public void Add(Java.Lang.Object item) { _items.Add(item); NotifyDataSetChanged(); }
        public void Clear() { _items.Clear(); NotifyDataSetChanged(); }

        internal object RawItem(int position) => _items[position];

        public override View GetView(int position, View convertView, ViewGroup parent) => MakeView(position, convertView, parent, _resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => MakeView(position, convertView, parent, _dropDownResource);

        internal View MakeView(int position, View convertView, ViewGroup parent, int resource)
        {
            return ArrayAdapterViews.Make(Context, _items[position]?.ToString() ?? "", convertView, parent, resource);
        }
    }

    internal static class ArrayAdapterViews
    {
        public static View Make(Context context, string text, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView;
            if (view == null)
            {
                // For an android layout id, or none, this stub builds a bare TextView with the
                // text1 id, unlike Android, which inflates the framework layout named by the id.
                if (resource == 0 || ResourceTable.IsAndroid(resource))
                    view = new TextView(context) { Id = ResourceTable.GetAndroidId("id", "text1") };
                else
                    view = LayoutInflater.From(context).Inflate(resource, parent, false);
            }
            // If no TextView is found, the text is dropped and the view is returned as it is,
            // unlike Android's ArrayAdapter, which throws an IllegalStateException when the view
            // or the text view id does not resolve to a TextView.
            var textView = view as TextView
                           ?? view.FindViewById<TextView>(ResourceTable.GetAndroidId("id", "text1"))
                           ?? view.Traverse().OfType<TextView>().FirstOrDefault();
            if (textView != null) textView.Text = text;
            return view;
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    /// <summary>
    /// A view whose children are the item views of its adapter. Items are laid out when the view tree
    /// is read (all items count as on screen); a data set change lays them out again and shows the
    /// empty view when there are none.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemLongClickListener
        {
            bool OnItemLongClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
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

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView _owner;
            public Observer(AdapterView owner) { _owner = owner; }
            public override void OnChanged() => _owner.OnDataChanged();
            public override void OnInvalidated() => _owner.OnDataChanged();
        }

        private IAdapter _adapter;
        private readonly Observer _observer;
        private View _emptyView;
        private List<View> _itemViews = new List<View>();
        private bool _dirty = true;
        private bool _laying;

        protected AdapterView(Context context) : base(context) { _observer = new Observer(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _observer = new Observer(this); }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        internal IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                if (ReferenceEquals(_adapter, value)) return;
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                foreach (var v in _itemViews) v.ParentGroup = null;
                _itemViews = new List<View>();
                OnAdapterChanged();
                OnDataChanged();
            }
        }

        internal virtual void OnAdapterChanged() { }

        internal virtual void OnDataChanged()
        {
            _dirty = true;
            UpdateEmptyStatus();
        }

        public int Count => _adapter?.Count ?? 0;

        public View EmptyView
        {
            get => _emptyView;
            set
            {
                _emptyView = value;
                UpdateEmptyStatus();
            }
        }

        private void UpdateEmptyStatus()
        {
            if (_emptyView == null) return;
            var empty = _adapter == null || _adapter.IsEmpty;
            _emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
            Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>The item views (laid out now if the data changed).</summary>
        internal override IReadOnlyList<View> ChildViews
        {
            get
            {
                EnsureLayout();
                return _itemViews;
            }
        }

        /// <summary>Asks the adapter for every item's view (reusing the old view at the same position).</summary>
        public void EnsureLayout()
        {
            // This stub asks the adapter for a view for every item, not only the ones that fit on
            // screen as Android does, so GetView runs once per position each time the data changes
            // and the tree is read.
            if (!_dirty || _laying) return;
            _laying = true;
            try
            {
                _dirty = false;
                var old = _itemViews;
                var fresh = new List<View>();
                var count = _adapter?.Count ?? 0;
                for (var i = 0; i < count; i++)
                {
                    var convert = i < old.Count ? old[i] : null;
                    if (convert != null) convert.ParentGroup = null;
                    var view = MakeItemView(i, convert);
                    if (view == null) continue;
                    view.ParentGroup = this;
                    fresh.Add(view);
                }
                foreach (var v in old.Where(v => !fresh.Contains(v))) v.ParentGroup = null;
                _itemViews = fresh;
            }
            finally
            {
                _laying = false;
            }
        }

        internal virtual View MakeItemView(int position, View convertView) => _adapter.GetView(position, convertView, this);

        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        /// <summary>The first item on screen (lists scroll by whole items).</summary>
        public int FirstVisiblePosition => Count > 0 ? Math.Min(FirstVisibleIndex, Count - 1) : -1;

        /// <summary>The last item on screen: a screenful of rows (8 on a phone, 12 on a tablet) from the first.</summary>
        public int LastVisiblePosition => Count > 0 ? Math.Min(Count, FirstVisiblePosition + RowsOnScreen) - 1 : -1;

        internal virtual int FirstVisibleIndex => 0;

        internal static int RowsOnScreen => Emulator.IsTablet ? 12 : 8;

        public virtual int SelectedItemPosition { get; protected set; } = -1;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? _adapter.GetItem(SelectedItemPosition) : null;
        public long SelectedItemId => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? _adapter.GetItemId(SelectedItemPosition) : long.MinValue;

        /// <summary>
        /// Positions at or past the end give null here, and ids give long.MinValue, where Android
        /// passes such a position on to the adapter, which may throw.
        /// </summary>
        public Java.Lang.Object GetItemAtPosition(int position) => _adapter == null || position < 0 || position >= _adapter.Count ? null : _adapter.GetItem(position);
        public long GetItemIdAtPosition(int position) => _adapter == null || position < 0 || position >= _adapter.Count ? long.MinValue : _adapter.GetItemId(position);

        public virtual void SetSelection(int position) => SelectedItemPosition = position;

        /// <summary>A tap on an item: the listener and the ItemClick handlers run.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = false;
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); handled = true; }
            var click = ItemClick;
            if (click != null) { click(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
            return handled;
        }

        /// <summary>A tap on the item at a position (the device's "item" command).</summary>
        public bool PerformItemClick(int position)
        {
            var views = ChildViews;
            var view = position >= 0 && position < views.Count ? views[position] : null;
            return PerformItemClick(view, position, GetItemIdAtPosition(position));
        }

        public bool PerformItemLongClick(int position)
        {
            var views = ChildViews;
            var view = position >= 0 && position < views.Count ? views[position] : null;
            var id = GetItemIdAtPosition(position);
            var handled = OnItemLongClickListener?.OnItemLongClick(this, view, position, id) ?? false;
            var handler = ItemLongClick;
            if (handler != null)
            {
                var args = new ItemLongClickEventArgs(true, this, view, position, id);
                handler(this, args);
                handled |= args.Handled;
            }
            return handled;
        }

        internal void FireItemSelected(int position)
        {
            var views = ChildViews;
            var view = position >= 0 && position < views.Count ? views[position] : null;
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                return;
            }
            var id = GetItemIdAtPosition(position);
            OnItemSelectedListener?.OnItemSelected(this, view, position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }
    }

    public abstract class AbsListView : AdapterView
    {
        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        private IOnScrollListener _scrollListener;

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual IListAdapter Adapter
        {
            get => RawAdapter as IListAdapter;
            set => RawAdapter = value;
        }

        public Drawable Selector { get; private set; } = new ColorDrawable();
        public void SetSelector(int resID) => Selector = new NamedDrawable(ResourceTable.GetName(resID) ?? resID.ToString());
        public void SetSelector(Drawable sel) => Selector = sel;
        public ChoiceMode ChoiceMode { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
        public int ScrollPosition { get; private set; }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ScrollEventArgs> Scroll;

        public void SetOnScrollListener(IOnScrollListener l) => _scrollListener = l;

        /// <summary>
        /// The list jumps to the position at once, with the first row clamped so a screenful stays
        /// filled, and no scroll state or scroll callbacks fire, unlike Android, which animates and
        /// reports the scroll.
        /// </summary>
        public void SmoothScrollToPosition(int position) => ScrollPosition = Math.Max(0, Math.Min(position, Math.Max(0, Count - RowsOnScreen)));

        internal override int FirstVisibleIndex => ScrollPosition;

        internal override void OnAdapterChanged() => ScrollPosition = 0;

        internal override void OnDataChanged()
        {
            base.OnDataChanged();
            ScrollPosition = Math.Max(0, Math.Min(ScrollPosition, Count - RowsOnScreen));
        }

        public override bool CanScrollVertically(int direction) => direction < 0 ? ScrollPosition > 0 : LastVisiblePosition < Count - 1;

        /// <summary>The device scrolls the list to its end: scroll state TouchScroll, a scroll, then Idle.</summary>
        public void ScrollToEnd()
        {
            ChangeScrollState(ScrollState.TouchScroll);
            ScrollPosition = Math.Max(0, Count - RowsOnScreen);
            _scrollListener?.OnScroll(this, FirstVisiblePosition, LastVisiblePosition - FirstVisiblePosition + 1, Count);
            Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, LastVisiblePosition - FirstVisiblePosition + 1, Count));
            ChangeScrollState(ScrollState.Idle);
        }

        /// <summary>The device scrolls the list back to its first item.</summary>
        public void ScrollToTop()
        {
            if (ScrollPosition == 0) return;
            ChangeScrollState(ScrollState.TouchScroll);
            ScrollPosition = 0;
            _scrollListener?.OnScroll(this, FirstVisiblePosition, LastVisiblePosition - FirstVisiblePosition + 1, Count);
            Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, LastVisiblePosition - FirstVisiblePosition + 1, Count));
            ChangeScrollState(ScrollState.Idle);
        }

        private void ChangeScrollState(ScrollState state)
        {
            _scrollListener?.OnScrollStateChanged(this, state);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, state));
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var entries = (attrs as LayoutAttributeSet)?.Android("entries");
            if (entries != null)
            {
                var id = ResourceTable.ResolveReference(entries);
                if (id != 0) Adapter = ArrayAdapter.FromStrings(context, context.Resources.GetStringArray(id), ResourceTable.GetAndroidId("layout", "simple_list_item_1"));
            }
        }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }
        /// <summary>
        /// Header and footer views are ignored in this stub: Android shows them above and below the
        /// items and counts them in the item positions.
        /// </summary>
        public void AddHeaderView(View v) { }
        public void AddFooterView(View v) { }
    }

    public abstract class AbsSpinner : AdapterView
    {
        private int _notified = -1;
        private bool _notifyPosted;

        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual ISpinnerAdapter Adapter
        {
            get => RawAdapter as ISpinnerAdapter;
            set => RawAdapter = value;
        }

        internal override void OnAdapterChanged()
        {
            _notified = -1;
            SelectedItemPosition = Count > 0 ? 0 : -1;
            PostSelectionNotification();
        }

        internal override void OnDataChanged()
        {
            base.OnDataChanged();
            PostSelectionNotification();
        }

        /// <summary>Selects an item; ItemSelected follows on the next turn of the main loop when the selection changed.</summary>
        public override void SetSelection(int position)
        {
            if (position < 0 || position >= Count) return;
            SelectedItemPosition = position;
            PostSelectionNotification();
        }

        public void SetSelection(int position, bool animate) => SetSelection(position);

        private void PostSelectionNotification()
        {
            if (_notifyPosted) return;
            _notifyPosted = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _notifyPosted = false;
                // As on the next layout pass: the selection stays while it is in range.
                if (SelectedItemPosition >= Count) SelectedItemPosition = Count > 0 ? Count - 1 : -1;
                else if (SelectedItemPosition < 0 && Count > 0) SelectedItemPosition = 0;
                if (SelectedItemPosition == _notified) return;
                _notified = SelectedItemPosition;
                FireItemSelected(SelectedItemPosition);
            });
        }

        /// <summary>The text of the selected item as shown (for the device's screen).</summary>
        public string SelectedText
        {
            get
            {
                var position = SelectedItemPosition;
                if (position < 0 || position >= Count) return null;
                if (RawAdapter is ArrayAdapter array) return array.RawItem(position)?.ToString();
                var views = ChildViews;
                var view = position < views.Count ? views[position] : null;
                var texts = view?.Traverse().OfType<TextView>().Where(t => t.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text).ToList();
                return texts != null && texts.Count > 0 ? string.Join(" ", texts) : RawAdapter.GetItem(position)?.ToString();
            }
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var entries = (attrs as LayoutAttributeSet)?.Android("entries");
            if (entries != null)
            {
                var id = ResourceTable.ResolveReference(entries);
                if (id != 0) Adapter = ArrayAdapter.FromStrings(context, context.Resources.GetStringArray(id), ResourceTable.GetAndroidId("layout", "simple_spinner_item"));
            }
        }
        /// <summary>
        /// The Java reference and ownership are ignored and a null context is passed on, unlike the
        /// other adapter views here and unlike Xamarin.Android, where this constructor wraps the
        /// given handle.
        /// </summary>
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(context: null) { }

        public string Prompt { get; set; }

        /// <summary>The spinner shows only the selected item.</summary>
        internal override bool IsChildDisplayed(View child) => IndexOfChild(child) == SelectedItemPosition;
    }
}
