using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// A scrolling strip of tabs, one for each page of its ViewPager; tapping a tab shows its page.
    /// </summary>
    public class SlidingTabScrollView : HorizontalScrollView
    {
        private readonly LinearLayout _tabStrip;
        private ViewPager _viewPager;

        public SlidingTabScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _tabStrip = new LinearLayout(context);
            AddView(_tabStrip);
        }

        /// <summary>
        /// Builds the tabs from the pager's adapter, which must be set first.
        /// </summary>
        public ViewPager ViewPager
        {
            get { return _viewPager; }
            set
            {
                _viewPager = value;
                _tabStrip.RemoveAllViews();
                for (int i = 0; i < value.Adapter.Count; i++)
                {
                    var position = i;
                    var tab = new TextView(Context) { Text = value.Adapter.GetPageTitle(i) };
                    tab.Click += (s, e) => _viewPager.CurrentItem = position;
                    _tabStrip.AddView(tab);
                }
            }
        }
    }
}
