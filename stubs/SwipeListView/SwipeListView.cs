// Stand-in for the 47deg SwipeListView binding (FortySevenDeg.SwipeListView): a ListView whose rows can be swiped left or right and whose front views can be tapped.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FortySevenDeg.SwipeListView
{
    /// <summary>
    /// A list whose rows the device swipes (<see cref="PerformSwipe"/>): a swipe the mode allows raises
    /// OnOpenedAction(position, toRight) (and OnDismiss for the dismiss action), with IsPullEnabled
    /// false while it lasts. A tap on a row is a tap on its front view (OnFrontViewClick).
    /// </summary>
    public class SwipeListView : ListView
    {
        public const int SwipeModeDefault = -1;
        public const int SwipeModeNone = 0;
        public const int SwipeModeBoth = 1;
        public const int SwipeModeRight = 2;
        public const int SwipeModeLeft = 3;

        public const int SwipeActionReveal = 0;
        public const int SwipeActionDismiss = 1;
        public const int SwipeActionChoice = 2;
        public const int SwipeActionNone = 3;

        public SwipeListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwipeListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected SwipeListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SwipeMode { get; private set; } = SwipeModeBoth;
        public int SwipeActionLeft { get; private set; } = SwipeActionReveal;
        public int SwipeActionRight { get; private set; } = SwipeActionReveal;
        public bool SwipeCloseAllItemsWhenMoveList { get; private set; } = true;
        public float OffsetLeft { get; private set; }
        public float OffsetRight { get; private set; }

        public event Action<int> OnFrontViewClick;
        public event Action<int> OnBackViewClick;
        public event Action<int, bool> OnOpenedAction;
        public event Action<int, bool> OnClosedAction;
        public event Action<int[]> OnDismiss;
        public event Action<bool> IsPullEnabled;

        public void SetSwipeMode(int swipeMode) => SwipeMode = swipeMode;
        public void SetSwipeActionLeft(int swipeActionLeft) => SwipeActionLeft = swipeActionLeft;
        public void SetSwipeActionRight(int swipeActionRight) => SwipeActionRight = swipeActionRight;
        public void SetSwipeCloseAllItemsWhenMoveList(bool swipeCloseAllItemsWhenMoveList) => SwipeCloseAllItemsWhenMoveList = swipeCloseAllItemsWhenMoveList;
        public void SetOffsetLeft(float offsetLeft) => OffsetLeft = offsetLeft;
        public void SetOffsetRight(float offsetRight) => OffsetRight = offsetRight;
        public void CloseOpenedItems() { }

        /// <summary>True when the swipe mode lets a row be swiped that way.</summary>
        public bool CanSwipe(bool toRight) =>
            SwipeMode == SwipeModeBoth || SwipeMode == SwipeModeDefault ||
            (toRight ? SwipeMode == SwipeModeRight : SwipeMode == SwipeModeLeft);

        /// <summary>The device swipes the row at a position; false when it cannot be swiped that way.</summary>
        public bool PerformSwipe(int position, bool toRight)
        {
            if (position < 0 || position >= Count || !CanSwipe(toRight)) return false;
            IsPullEnabled?.Invoke(false);
            try
            {
                OnOpenedAction?.Invoke(position, toRight);
                var action = toRight ? SwipeActionRight : SwipeActionLeft;
                if (action == SwipeActionDismiss) OnDismiss?.Invoke(new[] { position });
            }
            finally
            {
                IsPullEnabled?.Invoke(true);
            }
            return true;
        }

        /// <summary>A tap on a row is a tap on its front view; without a front-view handler it is an ordinary item click.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            var frontViewClick = OnFrontViewClick;
            if (frontViewClick == null) return base.PerformItemClick(view, position, id);
            frontViewClick(position);
            return true;
        }

        /// <summary>The device taps a row's back view.</summary>
        public void PerformBackViewClick(int position) => OnBackViewClick?.Invoke(position);
    }
}

namespace FortySevenDeg.SwipeListViewLib
{
    /// <summary>The listener base of the Java library; the app uses the events of SwipeListView instead.</summary>
    public class BaseSwipeListViewListener : Java.Lang.Object
    {
        public virtual void OnOpened(int position, bool toRight) { }
        public virtual void OnClosed(int position, bool fromRight) { }
        public virtual void OnClickFrontView(int position) { }
        public virtual void OnDismiss(int[] reverseSortedPositions) { }
    }
}
