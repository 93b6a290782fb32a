// Stand-in for Xamarin.AndroidX widgets: ViewPager/PagerAdapter, SwipeRefreshLayout, DrawerLayout, ActionBarDrawerToggle, RecyclerView, Toolbar.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event EventHandler DataSetChanged;

        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container) { }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual float GetPageWidth(int position) => 1f;
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        /// <summary>The page title as text (GetPageTitleFormatted).</summary>
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Shows one page of its adapter. Setting the adapter lays the pages out on the next turn of the main
    /// loop (the current page and OffscreenPageLimit pages on each side); changing CurrentItem raises
    /// PageSelected.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }

        private sealed class ItemInfo
        {
            public Java.Lang.Object Object;
            public int Position;
        }

        private PagerAdapter _adapter;
        private int _current;
        private int _offscreen = 1;
        private readonly List<ItemInfo> _items = new List<ItemInfo>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private bool _populatePosted;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnAdapterDataSetChanged;
                    _adapter.StartUpdate(this);
                    foreach (var item in _items) _adapter.DestroyItem(this, item.Position, item.Object);
                    _adapter.FinishUpdate(this);
                    _items.Clear();
                    RemoveAllViews();
                }
                _adapter = value;
                _current = 0;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnAdapterDataSetChanged;
                    PostPopulate();
                }
            }
        }

        public int OffscreenPageLimit
        {
            get => _offscreen;
            set
            {
                _offscreen = Math.Max(1, value);
                if (_adapter != null) PostPopulate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        /// <summary>
        /// This stub never raises PageScrolled or PageScrollStateChanged, nor calls OnPageScrolled
        /// or OnPageScrollStateChanged on listeners, while ViewPager reports both as a page moves.
        /// </summary>
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);
        public void SetOnPageChangeListener(IOnPageChangeListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }

        /// <summary>
        /// smoothScroll is ignored, so the page changes at once with no scroll animation.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _current && _items.Count > 0) return;
            var changed = item != _current;
            _current = item;
            Populate();
            if (!changed) return;
            foreach (var l in _listeners.ToList()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>
        /// This repopulates without asking GetItemPosition. A page whose object gets PositionNone
        /// is kept by its position rather than destroyed and rebuilt, as ViewPager does when its
        /// data set changes.
        /// </summary>
        private void OnAdapterDataSetChanged(object sender, EventArgs e) => Populate();

        private void PostPopulate()
        {
            if (_populatePosted) return;
            _populatePosted = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _populatePosted = false;
                if (_adapter != null) Populate();
            });
        }

        /// <summary>Makes the pages around the current one (and drops those beyond the offscreen limit).</summary>
        public void Populate()
        {
            if (_adapter == null) return;
            var count = _adapter.Count;
            if (count == 0) return;
            if (_current >= count) _current = count - 1;
            _adapter.StartUpdate(this);
            var first = Math.Max(0, _current - _offscreen);
            var last = Math.Min(count - 1, _current + _offscreen);
            foreach (var item in _items.Where(i => i.Position < first || i.Position > last || i.Position >= count).ToList())
            {
                _adapter.DestroyItem(this, item.Position, item.Object);
                _items.Remove(item);
            }
            for (var position = first; position <= last; position++)
            {
                if (_items.Any(i => i.Position == position)) continue;
                _items.Add(new ItemInfo { Object = _adapter.InstantiateItem(this, position), Position = position });
            }
            var current = _items.FirstOrDefault(i => i.Position == _current);
            _adapter.SetPrimaryItem(this, _current, current?.Object);
            _adapter.FinishUpdate(this);
        }

        /// <summary>The view of the page at a position, if it is laid out.</summary>
        public View GetPageView(int position)
        {
            var item = _items.FirstOrDefault(i => i.Position == position);
            if (item == null || _adapter == null) return null;
            return ChildViews.FirstOrDefault(v => _adapter.IsViewFromObject(v, item.Object));
        }

        internal override bool IsChildDisplayed(View child)
        {
            if (_adapter == null) return false;
            var item = _items.FirstOrDefault(i => i.Position == _current);
            return item != null && _adapter.IsViewFromObject(child, item.Object);
        }

        /// <summary>
        /// Touches are never handled or intercepted, so pages cannot be swiped here, while the real
        /// ViewPager drags between pages.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e) => false;
        public override bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public override bool CanScrollHorizontally(int direction) => _adapter != null && (direction < 0 ? _current > 0 : _current < _adapter.Count - 1);
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>Pull to refresh: the device's "refresh" sets Refreshing and raises Refresh.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public interface IOnRefreshListener
        {
            void OnRefresh();
        }

        private IOnRefreshListener _listener;

        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;
        /// <summary>
        /// These look setters and SetDistanceToTriggerSync change nothing here, since there is no
        /// spinner to color and no drag to measure.
        /// </summary>
        public void SetColorScheme(params int[] colorResIds) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetProgressBackgroundColorSchemeResource(int colorRes) { }
        public void SetDistanceToTriggerSync(int distance) { }

        public virtual bool CanChildScrollUp()
        {
            var child = GetChildAt(0);
            return child != null && child.CanScrollVertically(-1);
        }

        /// <summary>
        /// A pull gesture: the lists inside are first flung back to their top (a pull only works there),
        /// then, when enabled and not refreshing, Refreshing turns on and Refresh is raised.
        /// </summary>
        public bool PerformRefresh()
        {
            if (CanChildScrollUp())
                foreach (var list in Traverse().OfType<Android.Widget.AbsListView>()) list.ScrollToTop();
            if (!Enabled || Refreshing || CanChildScrollUp()) return false;
            Refreshing = true;
            _listener?.OnRefresh();
            Refresh?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>A layout with drawers (children whose layout_gravity is start/left/end/right) that open and close.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        private readonly HashSet<int> _open = new HashSet<int>();
        private readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int LockMode { get; private set; }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        /// <summary>
        /// This only stores the mode. DrawerLayout also opens the drawers on LockModeLockedOpen and
        /// closes them on LockModeLockedClosed, which this stub does not do.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) => LockMode = lockMode;
        public void SetDrawerListener(IDrawerListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }
        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);
        public void RemoveDrawerListener(IDrawerListener listener) => _listeners.Remove(listener);

        /// <summary>
        /// Start and left count as one side, and end and right as the other, whatever the layout
        /// direction. DrawerLayout resolves start and end by the view's layout direction.
        /// </summary>
        private static int Side(int gravity)
        {
            var g = (GravityFlags)gravity;
            if ((g & GravityFlags.End) == GravityFlags.End || (g & GravityFlags.Right) == GravityFlags.Right && (g & GravityFlags.Start) != GravityFlags.Start) return 1;
            return 0;
        }

        private static int ChildSide(View child)
        {
            var gravity = child.Attributes?.Android("layout_gravity");
            if (gravity == null) return -1;
            if (gravity.Contains("start") || gravity.Contains("left")) return 0;
            if (gravity.Contains("end") || gravity.Contains("right")) return 1;
            return -1;
        }

        /// <summary>The drawer view on a side (start = 0, end = 1), or null.</summary>
        public View GetDrawer(int gravity) => ChildViews.FirstOrDefault(c => ChildSide(c) == Side(gravity));

        public bool IsDrawerOpen(int drawerGravity) => _open.Contains(Side(drawerGravity));
        public bool IsDrawerOpen(View drawer) => _open.Contains(ChildSide(drawer));
        /// <summary>
        /// This is the same as open here, while DrawerLayout also counts a drawer that is partly
        /// slid out as visible.
        /// </summary>
        public bool IsDrawerVisible(int drawerGravity) => IsDrawerOpen(drawerGravity);

        /// <summary>
        /// Opening and closing are instant, with no OnDrawerSlide or OnDrawerStateChanged calls.
        /// DrawerLayout reports the slide and its state changes as the drawer moves.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            if (!_open.Add(Side(gravity))) return;
            // With no drawer on that side, the side still counts as open, and null goes to
            // listeners and the event. DrawerLayout throws IllegalArgumentException in that case.
            var drawer = GetDrawer(gravity);
            foreach (var l in _listeners.ToList()) l.OnDrawerOpened(drawer);
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
        }

        public void OpenDrawer(View drawerView) { var side = ChildSide(drawerView); if (side >= 0) OpenDrawer(side == 0 ? (int)GravityFlags.Start : (int)GravityFlags.End); }

        public void CloseDrawer(int gravity)
        {
            if (!_open.Remove(Side(gravity))) return;
            var drawer = GetDrawer(gravity);
            foreach (var l in _listeners.ToList()) l.OnDrawerClosed(drawer);
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
        }

        public void CloseDrawer(View drawerView) { var side = ChildSide(drawerView); if (side >= 0) CloseDrawer(side == 0 ? (int)GravityFlags.Start : (int)GravityFlags.End); }

        public void CloseDrawers()
        {
            foreach (var side in _open.ToList()) CloseDrawer(side == 0 ? (int)GravityFlags.Start : (int)GravityFlags.End);
        }

        /// <summary>Closed drawers are not on screen.</summary>
        internal override bool IsChildDisplayed(View child)
        {
            var side = ChildSide(child);
            return side < 0 || _open.Contains(side);
        }
    }
}

namespace AndroidX.Legacy.App
{
    /// <summary>Ties the action bar's home button to a drawer: selecting "home" toggles the start drawer.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        private readonly Activity _activity;
        private readonly AndroidX.DrawerLayout.Widget.DrawerLayout _drawer;

        /// <summary>
        /// The image and both description ids are ignored, so no drawer indicator is drawn.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _activity = activity;
            _drawer = drawerLayout;
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        /// <summary>
        /// This does nothing, while the real toggle updates its indicator to match the drawer's
        /// state.
        /// </summary>
        public void SyncState() { }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            if (_drawer.IsDrawerOpen((int)GravityFlags.Start)) _drawer.CloseDrawer((int)GravityFlags.Start);
            else _drawer.OpenDrawer((int)GravityFlags.Start);
            return true;
        }

        public virtual void OnDrawerClosed(View drawerView) => _activity?.InvalidateOptionsMenu();
        public virtual void OnDrawerOpened(View drawerView) => _activity?.InvalidateOptionsMenu();
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}

namespace AndroidX.Legacy.Content
{
    /// <summary>
    /// Here this derives from Java.Lang.Object, not BroadcastReceiver, and has no methods to start
    /// a wakeful service or complete its intent.
    /// </summary>
    public abstract class WakefulBroadcastReceiver : Java.Lang.Object
    {
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public string Subtitle { get; set; }
    }
}
