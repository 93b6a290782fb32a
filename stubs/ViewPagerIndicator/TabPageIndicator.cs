// Stand-in for the ViewPagerIndicator port (CustomViewPageIndicator.TabPageIndicator): a row of tabs titled by the pager's adapter, following and driving the ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace CustomViewPageIndicator
{
    public class PageSelectedEventArgs : EventArgs
    {
        public PageSelectedEventArgs(int position) { Position = position; }
        public int Position { get; }
    }

    /// <summary>
    /// Tabs (one TextView each, titled by the adapter's page titles) for a ViewPager. Selecting a tab
    /// (<see cref="SelectTab"/>, the device's "page" command) changes the pager's page; every page change
    /// marks the tab and raises PageSelected.
    /// </summary>
    public class TabPageIndicator : HorizontalScrollView
    {
        private readonly LinearLayout _tabLayout;
        private ViewPager _viewPager;
        private int _selected = -1;

        public TabPageIndicator(Context context) : this(context, null) { }

        public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            HorizontalScrollBarEnabled = false;
            _tabLayout = new LinearLayout(context);
            AddView(_tabLayout);
        }


        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<ViewPager.PageScrollStateChangedEventArgs> PageScrollStateChanged;

        /// <summary>The tab titles, in page order.</summary>
        public IReadOnlyList<string> Titles => _tabLayout.DisplayedChildren.OfType<TextView>().Select(t => t.Text).ToList();

        public void SetViewPager(ViewPager view)
        {
            if (_viewPager == view) return;
            if (_viewPager != null) _viewPager.PageSelected -= OnPageSelected;
            if (view.Adapter == null) throw new Java.Lang.IllegalStateException("ViewPager does not have adapter instance.");
            _viewPager = view;
            _viewPager.PageSelected += OnPageSelected;
            NotifyDataSetChanged();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            CurrentItem = initialPosition;
        }

        public void NotifyDataSetChanged()
        {
            _tabLayout.RemoveAllViews();
            var adapter = _viewPager?.Adapter;
            if (adapter == null) return;
            for (var i = 0; i < adapter.Count; i++)
            {
                var position = i;
                var tab = new TextView(Context) { Text = adapter.GetPageTitle(i) ?? "", Clickable = true };
                tab.Click += (s, e) => SelectTab(position);
                _tabLayout.AddView(tab);
            }
            if (_selected >= adapter.Count) _selected = adapter.Count - 1;
            MarkSelected(_viewPager.CurrentItem);
        }

        /// <summary>The current page; setting it moves the pager.</summary>
        public int CurrentItem
        {
            get => _viewPager?.CurrentItem ?? _selected;
            set
            {
                if (_viewPager == null) throw new Java.Lang.IllegalStateException("ViewPager has not been bound.");
                _viewPager.CurrentItem = value;
                MarkSelected(value);
            }
        }

        /// <summary>A tap on a tab.</summary>
        public void SelectTab(int position) => CurrentItem = position;

        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            MarkSelected(e.Position);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(e.Position));
        }

        private void MarkSelected(int position)
        {
            _selected = position;
            for (var i = 0; i < _tabLayout.ChildCount; i++) _tabLayout.GetChildAt(i).Selected = i == position;
        }
    }
}
