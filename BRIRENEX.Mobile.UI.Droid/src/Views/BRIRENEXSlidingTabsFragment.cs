/*
 * Hosts a three-tab pager labelled New, Accepted and Rejected under a sliding tab strip, plus an
 * instructions button that opens a web page and a filter button. OnCreateView inflates the layout
 * and wires both buttons. OnViewCreated then finds the strip and pager in that layout, gives the
 * pager its adapter and hands the pager to the strip. Every tab page is the same inflated
 * jobs-list layout.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System;
using BRIRENEX.Mobile.Core.ViewModels;
using Object = Java.Lang.Object;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public class BRIRENEXSlidingTabsFragment : Fragment
    {
        SlidingTabScrollView mSlidingTabScrollView;
        AndroidX.ViewPager.Widget.ViewPager mViewPager;
        public MainViewModel CurrentViewModel { get; set; }
        private Fragment parentFragmentActivity;
        public class SamplePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
        {
            /// <summary>
            /// There is one entry per tab. Count and GetHeaderTitle both read this list, so its
            /// length fixes the number of pages.
            /// </summary>
            List<string> items = new List<string>() {
                "    New    ",
                "   Accepted   ",
                "   Rejected   " };


            public override int Count
            {
                get
                {
                    return items.Count;
                }
            }

            public override bool IsViewFromObject(View view, Object obj)
            {
                // InstantiateItem returns the page view itself as its key, so a reference
                // comparison is enough to match a view to its key.
                return view == obj;
            }
            public override Object InstantiateItem(ViewGroup container, int position)
            {
                MainView parentActivity = new MainView();

                var view = LayoutInflater.From(container.Context).Inflate(Resource.Layout.viewpager_fragment_item_jobs_list, container, false);


                // A PagerAdapter must add the page to the container itself, because the pager does
                // not add it.
                container.AddView(view);

                return view;
            }

            public string GetHeaderTitle(int position)
            {
                // Valid positions are 0 to 2, and any other index throws
                // ArgumentOutOfRangeException from the list.
                return items[position];
            }

            public override void DestroyItem(ViewGroup container, int position, Object obj)
            {
                // The cast relies on InstantiateItem having returned the view itself as the key
                // object.
                container.RemoveView((View)obj);
            }
        }

        public BRIRENEXSlidingTabsFragment(MainViewModel viewModel)
        {
            CurrentViewModel = viewModel;
            RetainInstance = true;
        }
        public BRIRENEXSlidingTabsFragment()
        {
            RetainInstance = true;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_filter, container, false);

            var btnJobInstruction = view.FindViewById<ImageView>(Resource.Id.jobInstructions);
            btnJobInstruction.Click += (s, o) =>
            {
                // Process the click event
                MvvmCross.Plugin.WebBrowser.IMvxWebBrowserTask webBrowser = new MvvmCross.Plugin.WebBrowser.Platforms.Android.MvxWebBrowserTask();
                webBrowser.ShowWebPage("https://mobileapps.garveno.com/AndroidInstructionManual.html");
            };

            // Setting click event for filter
            var btnfilter = view.FindViewById<ImageView>(Resource.Id.mainFilter);
            btnfilter.Click += (s, o) =>
            {
                OnClick();
            };
            return view;
        }
        public void OnClick()
        {

        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            mSlidingTabScrollView = view.FindViewById<SlidingTabScrollView>(Resource.Id.sliding_tabs);
            mViewPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager);

            // The adapter is attached before the pager is handed to the tab strip, so the strip
            // gets a pager that already has its three pages.
            mViewPager.Adapter = new SamplePagerAdapter();
            mSlidingTabScrollView.ViewPager = mViewPager;
            
        }
    }
}
