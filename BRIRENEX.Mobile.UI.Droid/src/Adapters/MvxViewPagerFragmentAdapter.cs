/*
 * Feeds a ViewPager one fragment per FragmentInfo, in list order, with each info's Title as the
 * page title. GetItem builds a page's fragment by reflection the first time its position is asked
 * for, hands it the info's view model, and returns that same instance for that position
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;

namespace BRIRENEX.Mobile.UI.Droid.Adapters
{
    /// <summary>
    /// Pages of fragments for a ViewPager: each page's fragment is created from its type on
    /// first use and given the page's view model.
    /// </summary>
    public class MvxViewPagerFragmentAdapter : FragmentPagerAdapter
    {
        public class FragmentInfo
        {
            public Type FragmentType { get; set; }
            public string Title { get; set; }
            public IMvxViewModel ViewModel { get; set; }
        }

        private readonly Context _context;
        /// <summary>
        /// Keyed by position, so once a page exists, editing Fragments does not change the fragment
        /// returned for that position.
        /// </summary>
        private readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();

        public MvxViewPagerFragmentAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
            : base(fragmentManager)
        {
            _context = context;
            Fragments = new List<FragmentInfo>(fragments);
        }

        public List<FragmentInfo> Fragments { get; }

        public override int Count => Fragments.Count;

        public override Fragment GetItem(int position)
        {
            if (!_fragments.TryGetValue(position, out var fragment))
            {
                var info = Fragments[position];
                // FragmentType needs a public parameterless constructor and must be an
                // MvxFragment, or creation or the cast below throws.
                fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
                ((MvxFragment)fragment).ViewModel = info.ViewModel;
                _fragments[position] = fragment;
            }
            return fragment;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) =>
            new Java.Lang.String(Fragments[position].Title);
    }
}
