/*
 * A pull-to-refresh layout that starts refreshing only when no view in its first child's subtree
 * can still scroll up, so nested lists scroll to the top before refresh begins.
 */
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.SwipeRefreshLayout.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public class ScrollChildSwipeRefreshLayout : SwipeRefreshLayout
    {
        public ScrollChildSwipeRefreshLayout(Context context) : base(context)
        {
        }

        public ScrollChildSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool CanChildScrollUp()
        {
            // Direction -1 checks upward scrolling. With no child the sequence is empty, so this
            // returns false and refresh is allowed.
            return GetChildrenRecursively(GetChildAt(0)).Any(v => ViewCompat.CanScrollVertically(v, -1));
        }

        /// <summary>
        /// Yields lazily, parent before children, so Any stops at the first view that can scroll.
        /// </summary>
        public System.Collections.Generic.IEnumerable<View> GetChildrenRecursively(View v)
        {
            if (v == null)
                yield break;
            
            yield return v;
            var grp = v as ViewGroup;
            if (grp != null)
            {
                for (var i = 0; i < grp.ChildCount; i++)
                    foreach (var o in GetChildrenRecursively(grp.GetChildAt(i)))
                        yield return o;
            }
        }
    }
}
