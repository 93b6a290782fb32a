// Stand-in for Android.Views.View and ViewGroup of Xamarin.Android: a view tree that keeps state and raises events when the device acts on it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Emulation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestLayout();
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        private ViewStates _visibility = ViewStates.Visible;
        private Animation _animation;
        private readonly Dictionary<int, Java.Lang.Object> _keyedTags = new Dictionary<int, Java.Lang.Object>();
        private IOnClickListener _clickListener;
        private IOnLongClickListener _longClickListener;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            Attributes = attrs as LayoutAttributeSet;
            if (Attributes != null) ApplyViewAttributes(Attributes);
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private void ApplyViewAttributes(LayoutAttributeSet a)
        {
            var id = a.Android("id");
            if (id != null) Id = ResourceTable.ResolveReference(id.StartsWith("@id/") ? "@+" + id.Substring(1) : id);
            switch (a.Android("visibility"))
            {
                case "invisible": _visibility = ViewStates.Invisible; break;
                case "gone": _visibility = ViewStates.Gone; break;
            }
            if (a.Android("enabled") == "false") Enabled = false;
            if (a.Android("clickable") == "true") Clickable = true;
            if (a.Android("focusable") == "true") Focusable = true;
            var description = a.Android("contentDescription");
            if (description != null) ContentDescription = ResourceTable.ResolveText(description);
            var background = a.Android("background");
            if (background != null) Background = DrawableFromValue(background);
            var tag = a.Android("tag");
            if (tag != null) Tag = new Java.Lang.String(ResourceTable.ResolveText(tag));
        }

        internal static Drawable DrawableFromValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (value.StartsWith("#")) return new ColorDrawable(Color.ParseColor(value));
            if (value.StartsWith("@color/") || value.StartsWith("@android:color/")) return new ColorDrawable(ResourceTable.ParseColorValue(value));
            var slash = value.IndexOf('/');
            return new NamedDrawable(slash >= 0 ? value.Substring(slash + 1) : value);
        }

        public Context Context { get; }

        public Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.Instance;

        /// <summary>The layout attributes this view was inflated from (null for views made in code).</summary>
        public LayoutAttributeSet Attributes { get; }

        /// <summary>
        /// Id defaults to 0 in this stub, whereas Android views start with View.NoId (-1) until an
        /// id is set.
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>The name of <see cref="Id"/> in the app's Resource.Id (or android.R.id), or null.</summary>
        public string IdName => Id == 0 || Id == -1 ? null : ResourceTable.GetName(Id);

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        /// <summary>
        /// Here this is true only when this view itself is focused, whereas on Android HasFocus is
        /// also true when a descendant has focus.
        /// </summary>
        public bool HasFocus => IsFocused;
        public bool IsFocused { get; private set; }
        public string ContentDescription { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Elevation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Rotation { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumHeight { get; set; }
        public int MinimumWidth { get; set; }
        public bool HapticFeedbackEnabled { get; set; }
        public bool SoundEffectsEnabled { get; set; }

        public Java.Lang.Object GetTag(int key) => _keyedTags.TryGetValue(key, out var value) ? value : null;
        /// <summary>
        /// No key is checked in this stub, whereas Android throws IllegalArgumentException when the
        /// key is not an application resource id.
        /// </summary>
        public void SetTag(int key, Java.Lang.Object tag) => _keyedTags[key] = tag;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent => ParentGroup;

        internal ViewGroup ParentGroup { get; set; }

        /// <summary>The window that shows this view (an activity's or a dialog's), when attached.</summary>
        internal Window AttachedWindow { get; set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.ParentGroup != null) view = view.ParentGroup;
                return view;
            }
        }

        /// <summary>True when this view and its ancestors are visible and the root is shown in a window.</summary>
        public bool IsShown
        {
            get
            {
                View view = this;
                while (true)
                {
                    if (view.Visibility != ViewStates.Visible) return false;
                    if (view.ParentGroup == null) return view.AttachedWindow != null && view.AttachedWindow.IsShowing;
                    if (!view.ParentGroup.IsChildDisplayed(view)) return false;
                    view = view.ParentGroup;
                }
            }
        }

        public bool IsAttachedToWindow => RootView.AttachedWindow != null;

        public Drawable Background { get; set; }

        /// <summary>Background as text: a drawable name or a color (for the device's screen).</summary>
        public string BackgroundDescription => Background?.ToString();

        public void SetBackgroundResource(int resid)
        {
            var type = ResourceTable.GetTypeName(resid);
            if (type == "color") Background = new ColorDrawable(ResourceTable.GetColor(resid));
            else Background = resid == 0 ? null : new NamedDrawable(ResourceTable.GetName(resid) ?? resid.ToString());
        }

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetBackground(Drawable d) => Background = d;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        /// <summary>
        /// This gives the layout parameter's fixed size, or 0 for MatchParent and WrapContent,
        /// whereas on Android Width is the size the layout pass gave the view.
        /// </summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0;
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        /// <summary>
        /// Left and Top are always 0 and Right and Bottom equal the width and height, whereas on
        /// Android they are the view's laid-out position within its parent.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        public int Right => Width;
        public int Bottom => Height;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l) { _clickListener = l; Clickable = true; }
        public void SetOnLongClickListener(IOnLongClickListener l) { _longClickListener = l; LongClickable = true; }

        /// <summary>Runs the click handlers, as a tap does (the device checks that the view is shown and enabled).</summary>
        public virtual bool PerformClick()
        {
            var handled = false;
            // Both the listener and the Click handlers run here, whereas on Android a view holds a
            // single click listener, and the Click event of Xamarin.Android replaces any listener
            // set with SetOnClickListener.
            if (_clickListener != null) { _clickListener.OnClick(this); handled = true; }
            var click = Click;
            if (click != null) { click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            var handled = _longClickListener?.OnLongClick(this) ?? false;
            var args = new LongClickEventArgs(true);
            var longClick = LongClick;
            if (longClick != null) { longClick(this, args); handled |= args.Handled; }
            return handled;
        }

        internal bool HasClickHandlers => Click != null || _clickListener != null;

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // This only raises Touch and always returns false, whereas on Android the touch
            // listener runs during dispatch, and OnTouchEvent of a clickable view returns true and
            // performs the click.
            Touch?.Invoke(this, new TouchEventArgs(false, e));
            return false;
        }

        public bool RequestFocus()
        {
            // Focus is given and true is returned even when the view is not focusable, and no
            // other view loses focus, whereas on Android RequestFocus returns false for a view
            // that cannot take focus and a window has a single focused view.
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public View FindViewById(int id) => id == 0 || id == -1 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewWithTag(Java.Lang.Object tag) => Traverse().FirstOrDefault(v => Equals(v.Tag, tag) || v.Tag?.ToString() == tag?.ToString());

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>This view and all views below it, depth first.</summary>
        public IEnumerable<View> Traverse()
        {
            yield return this;
            if (this is ViewGroup group)
                foreach (var child in group.ChildViews)
                    foreach (var v in child.Traverse())
                        yield return v;
        }

        public Animation Animation
        {
            get => _animation;
            set
            {
                _animation = value;
                // Setting Animation runs it at once here, whereas on Android only StartAnimation
                // starts it immediately.
                if (value != null) value.Run(this);
            }
        }

        public void StartAnimation(Animation animation)
        {
            _animation = animation;
            animation?.Run(this);
        }

        public void ClearAnimation()
        {
            _animation?.Cancel();
            _animation = null;
        }

        /// <summary>
        /// These do nothing, since this stub has no layout pass or drawing.
        /// </summary>
        public virtual void RequestLayout() { }
        public void Invalidate() { }
        public void PostInvalidate() { }
        public void ForceLayout() { }
        public void BringToFront() { }

        /// <summary>
        /// A new main-looper Handler is made on each call, even when the view is detached, whereas
        /// on Android this gives null while the view is not attached.
        /// </summary>
        public Handler Handler => new Handler(Looper.MainLooper);

        public bool Post(Action action) => Handler.Post(action);
        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public virtual bool CanScrollVertically(int direction) => false;
        public virtual bool CanScrollHorizontally(int direction) => false;

        /// <summary>
        /// This does nothing, whereas on Android it gives haptic feedback and returns whether it
        /// was performed.
        /// </summary>
        public void PerformHapticFeedback(FeedbackConstants feedbackConstant) { }

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        internal void DispatchFinishInflate() => OnFinishInflate();
        internal void DispatchAttachedToWindow() => OnAttachedToWindow();
        internal void DispatchDetachedFromWindow() => OnDetachedFromWindow();

        public override string ToString()
        {
            var name = GetType().Name;
            return IdName != null ? name + "#" + IdName : name;
        }
    }

    public enum FeedbackConstants
    {
        LongPress = 0,
        VirtualKey = 1,
        KeyboardTap = 3,
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source?.Width ?? WrapContent; Height = source?.Height ?? WrapContent; }
            public LayoutParams(Context context, IAttributeSet attrs)
            {
                var a = attrs as LayoutAttributeSet;
                // A missing layout_width or layout_height gives WrapContent here, whereas Android
                // throws UnsupportedOperationException.
                Width = ParseSize(a?.Android("layout_width"));
                Height = ParseSize(a?.Android("layout_height"));
            }

            public int Width { get; set; }
            public int Height { get; set; }

            internal static int ParseSize(string value)
            {
                if (string.IsNullOrEmpty(value)) return WrapContent;
                switch (value)
                {
                    case "match_parent":
                    case "fill_parent": return MatchParent;
                    case "wrap_content": return WrapContent;
                    default: return (int)Math.Round(ResourceTable.ParseDimension(value));
                }
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public MarginLayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                var a = attrs as LayoutAttributeSet;
                var all = a?.Android("layout_margin");
                var m = all == null ? 0 : (int)ResourceTable.ParseDimension(all);
                LeftMargin = Margin(a, "layout_marginLeft", "layout_marginStart", m);
                RightMargin = Margin(a, "layout_marginRight", "layout_marginEnd", m);
                TopMargin = Margin(a, "layout_marginTop", null, m);
                BottomMargin = Margin(a, "layout_marginBottom", null, m);
            }

            private static int Margin(LayoutAttributeSet a, string name, string alternative, int fallback)
            {
                var value = a?.Android(name) ?? (alternative == null ? null : a?.Android(alternative));
                return value == null ? fallback : (int)ResourceTable.ParseDimension(value);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }

        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => ChildViews.Count;

        /// <summary>The child views (for adapter views: the item views of the last layout).</summary>
        internal virtual IReadOnlyList<View> ChildViews => _children;

        public View GetChildAt(int index) => index >= 0 && index < ChildViews.Count ? ChildViews[index] : null;

        public int IndexOfChild(View child) => ChildViews.ToList().IndexOf(child);

        /// <summary>The children the screen shows (a pager's current page, a flipper's displayed child...).</summary>
        public virtual IEnumerable<View> DisplayedChildren => ChildViews.Where(IsChildDisplayed);

        internal virtual bool IsChildDisplayed(View child) => true;

        public void AddView(View child) => AddView(child, -1, null);
        public void AddView(View child, int index) => AddView(child, index, null);
        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (child.ParentGroup != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null) child.LayoutParameters = @params;
            else if (child.LayoutParameters == null) child.LayoutParameters = GenerateDefaultLayoutParams();
            // An index past the end appends here, whereas Android throws
            // IndexOutOfBoundsException.
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.ParentGroup = this;
            OnViewAdded(child);
            if (IsAttachedToWindow) foreach (var v in child.Traverse()) v.DispatchAttachedToWindow();
        }

        public virtual void RemoveView(View view)
        {
            if (view == null || !_children.Remove(view)) return;
            var attached = IsAttachedToWindow;
            view.ParentGroup = null;
            OnViewRemoved(view);
            if (attached) foreach (var v in view.Traverse()) v.DispatchDetachedFromWindow();
        }

        public void RemoveViewAt(int index)
        {
            if (index >= 0 && index < _children.Count) RemoveView(_children[index]);
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToList()) RemoveView(child);
        }

        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// This returns MarginLayoutParams here, whereas Android's ViewGroup returns plain
        /// LayoutParams.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>
        /// The default is 0, which is no member of the enum, whereas Android's ViewGroup starts
        /// with BeforeDescendants.
        /// </summary>
        public DescendantFocusability DescendantFocusability { get; set; }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in ChildViews)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        AfterDescendants = 0x40000,
        BlockDescendants = 0x60000,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        /// <summary>
        /// The coordinates are always 0 in this stub, whereas Android reports where the event
        /// happened.
        /// </summary>
        public float GetX() => 0;
        public float GetY() => 0;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }
}
