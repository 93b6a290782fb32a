// Stand-in for the simple Android.Widget views of Xamarin.Android: layouts, TextView, EditText, buttons, check boxes, images, progress, flipper, Toast.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }
            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                var weight = (attrs as LayoutAttributeSet)?.Android("layout_weight");
                if (weight != null && float.TryParse(weight, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var w)) Weight = w;
            }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if ((attrs as LayoutAttributeSet)?.Android("orientation") == "vertical") Orientation = Orientation.Vertical;
        }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        /// <summary>
        /// Gravity is ignored in this stub, unlike Android, where it positions the children inside
        /// the layout.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6,
        AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11,
        AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15,
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }
            /// <summary>
            /// Rules are dropped in this stub, so relative positioning is never recorded, unlike
            /// Android, where AddRule stores the rule for layout.
            /// </summary>
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int anchor) { }
        }

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ScrollY { get; private set; }
        /// <summary>
        /// The offset is stored as given, without the clamping to the content height that Android
        /// applies.
        /// </summary>
        public void ScrollTo(int x, int y) => ScrollY = y;
        /// <summary>
        /// The stub jumps straight to the offset, where Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollY = y;
        /// <summary>
        /// The stub always returns true and never scrolls, unlike Android, which moves to the top
        /// or bottom.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
        /// <summary>
        /// The stub never reports room to scroll down and checks only the offset for up, where
        /// Android compares against the content height.
        /// </summary>
        public override bool CanScrollVertically(int direction) => direction < 0 && ScrollY > 0;
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ScrollX { get; private set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public void ScrollTo(int x, int y) => ScrollX = x;
        public void SmoothScrollTo(int x, int y) => ScrollX = x;
    }

    /// <summary>A text view: text (with clickable spans), hint, error, colour and typeface.</summary>
    public class TextView : View
    {
        private string _text = "";
        private readonly List<(ClickableSpan Span, int Start, int End)> _clickSpans = new List<(ClickableSpan, int, int)>();
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (!(attrs is LayoutAttributeSet a)) return;
            var text = a.Android("text");
            if (text != null) _text = ResourceTable.ResolveText(text) ?? "";
            var hint = a.Android("hint");
            if (hint != null) Hint = ResourceTable.ResolveText(hint);
            var color = a.Android("textColor");
            if (color != null && (color.StartsWith("#") || color.StartsWith("@color/") || color.StartsWith("@android:color/")))
            {
                try { TextColor = ResourceTable.ParseColorValue(color); } catch (ArgumentException) { }
            }
            var inputType = a.Android("inputType");
            // Only a value containing "Password" is understood here, whereas Android parses every
            // inputType flag.
            if (inputType != null && inputType.Contains("Password")) InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            if (a.Android("password") == "true") InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
        }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The text. Setting it runs the text watchers (TextChanged, AfterTextChanged) as Android does.</summary>
        public virtual string Text
        {
            get => _text;
            set => SetTextInternal(value ?? "", null);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get
            {
                var builder = new SpannableStringBuilder(_text);
                foreach (var s in _clickSpans) builder.SetSpan(s.Span, s.Start, s.End, SpanTypes.ExclusiveExclusive);
                return builder;
            }
            set => SetTextInternal(value?.ToString() ?? "", value as SpannableStringBuilder);
        }

        private void SetTextInternal(string text, SpannableStringBuilder spans)
        {
            var old = _text;
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, text.Length));
            foreach (var w in _watchers.ToList()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, text.Length);
            _text = text;
            _clickSpans.Clear();
            if (spans != null) AddSpans(spans, 0);
            // The change is always reported as the whole text replaced from index 0, even when
            // Append only adds at the end; Android reports the actual start and lengths of the
            // edit.
            OnTextChanged(new Java.Lang.String(text), 0, old.Length, text.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            foreach (var w in _watchers.ToList()) w.OnTextChanged(new Java.Lang.String(text), 0, old.Length, text.Length);
            var editable = new SpannableStringBuilder(text);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            foreach (var w in _watchers.ToList()) w.AfterTextChanged(editable);
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        private void AddSpans(SpannableStringBuilder builder, int offset)
        {
            foreach (var span in builder.Spans)
                if (span.What is ClickableSpan click) _clickSpans.Add((click, span.Start + offset, span.End + offset));
        }

        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;

        public void Append(string text) => Append(new Java.Lang.String(text ?? ""));

        public void Append(Java.Lang.ICharSequence text)
        {
            var offset = _text.Length;
            var spans = _clickSpans.ToList();
            SetTextInternal(_text + (text?.ToString() ?? ""), null);
            _clickSpans.AddRange(spans);
            if (text is SpannableStringBuilder builder) AddSpans(builder, offset);
        }

        /// <summary>The clickable spans in the text (the device taps them).</summary>
        public IReadOnlyList<ClickableSpan> ClickableSpans => _clickSpans.Select(s => s.Span).ToList();

        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => Hint == null ? null : new Java.Lang.String(Hint); set => Hint = value?.ToString(); }

        private string _error;
        private bool _errorSet;

        /// <summary>The error shown on the field (null when none).</summary>
        public string Error { get => _error; set { _error = value; _errorSet = true; } }

        /// <summary>Text typed on the keyboard: as on Android, it clears an error that the edit itself did not set.</summary>
        public void Type(string text)
        {
            _errorSet = false;
            Text = text;
            if (!_errorSet) Error = null;
        }

        public void SetError(string error, Drawable icon) => Error = error;

        public Color TextColor { get; private set; } = Color.Black;
        public int CurrentTextColor => (int)TextColor;
        public virtual void SetTextColor(Color color) => TextColor = color;
        /// <summary>
        /// The hint colour is ignored in this stub.
        /// </summary>
        public void SetHintTextColor(Color color) { }
        public float TextSize { get; set; } = 14f;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; private set; } = Typeface.Default;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public IMovementMethod MovementMethod { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public InputTypes InputType { get; set; }
        public int MaxLines { get; set; } = int.MaxValue;
        public PaintFlags PaintFlags { get; set; }
        /// <summary>
        /// SetSingleLine and SetLines do nothing here, unlike Android, which changes how many lines
        /// are laid out.
        /// </summary>
        public void SetSingleLine(bool singleLine) { }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetLines(int lines) { }
        public void SetTextAppearance(int resId) { }
        public void SetTextAppearance(Context context, int resId) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetPadding(int left, int top, int right, int bottom, bool unused) { }
        public int Length() => _text.Length;

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The device presses the keyboard's action key (Done/Go) on this field.</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            var handler = EditorAction;
            if (handler == null) return false;
            var args = new EditorActionEventArgs(false, actionCode, null);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>A tap: the clickable span in the text (with a link movement method) runs, then the click handlers.</summary>
        public override bool PerformClick()
        {
            var handled = false;
            if (MovementMethod is LinkMovementMethod && _clickSpans.Count > 0)
            {
                // The stub always fires the last clickable span, wherever the tap falls, while
                // Android fires the span under the touch point.
                _clickSpans[_clickSpans.Count - 1].Span.OnClick(this);
                handled = true;
            }
            return base.PerformClick() || handled;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public override string ToString() => base.ToString() + " \"" + _text + "\"";
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
    }

    public class EditorActionEventArgs : EventArgs
    {
        public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            Handled = handled;
            ActionId = actionId;
            Event = e;
        }

        public bool Handled { get; set; }
        public Android.Views.InputMethods.ImeAction ActionId { get; }
        public KeyEvent Event { get; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// No range check is made here, unlike Android, which throws IndexOutOfBoundsException when
        /// the index lies outside the text.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = Length(); }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A two-state button: a tap toggles Checked (raising CheckedChange) and then runs the click handlers.</summary>
    public class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        private bool _checked;
        private IOnCheckedChangeListener _listener;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if ((attrs as LayoutAttributeSet)?.Android("checked") == "true") _checked = true;
        }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    /// <summary>An image; <see cref="ImageName"/> tells the device which drawable it shows.</summary>
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var src = (attrs as LayoutAttributeSet)?.Android("src") ?? (attrs as LayoutAttributeSet)?.App("srcCompat");
            if (src != null) Drawable = DrawableFromValue(src);
        }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }

        /// <summary>The drawable shown: a resource name, a URI or a colour; null when empty.</summary>
        public string ImageName => Drawable?.ToString() ?? ImageUri?.ToString();

        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageResource(int resId) { ImageUri = null; Drawable = resId == 0 ? null : new NamedDrawable(ResourceTable.GetName(resId) ?? resId.ToString()); }
        public void SetImageDrawable(Drawable drawable) { ImageUri = null; Drawable = drawable; }
        public void SetImageBitmap(Bitmap bm) { ImageUri = null; Drawable = bm == null ? null : new BitmapDrawable(null, bm); }
        public void SetImageURI(Android.Net.Uri uri) { Drawable = null; ImageUri = uri; }
        /// <summary>
        /// The scale type, colour filter and adjust-view-bounds setters are ignored in this stub.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }
        public void SetColorFilter(Color color) { }
        public int ImageAlpha { get; set; } = 255;
        public void SetAdjustViewBounds(bool adjust) { }

        public enum ScaleType
        {
            Matrix = 0,
            FitXy = 1,
            FitStart = 2,
            FitCenter = 3,
            FitEnd = 4,
            Center = 5,
            CenterCrop = 6,
            CenterInside = 7,
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var a = attrs as LayoutAttributeSet;
            if (int.TryParse(a?.Android("max"), out var max)) Max = max;
            if (int.TryParse(a?.Android("progress"), out var progress)) Progress = progress;
            if (a?.Android("indeterminate") == "true") Indeterminate = true;
        }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Progress { get; set; }
        public int SecondaryProgress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        public Drawable ProgressDrawable { get; set; }
    }

    /// <summary>Shows one child at a time (<see cref="DisplayedChild"/>).</summary>
    public class ViewAnimator : FrameLayout
    {
        private int _displayed;

        public ViewAnimator(Context context) : base(context) { }
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int DisplayedChild
        {
            get => _displayed;
            set
            {
                var count = ChildCount;
                if (count == 0) { _displayed = 0; return; }
                _displayed = value >= count ? 0 : value < 0 ? count - 1 : value;
            }
        }

        public View CurrentView => GetChildAt(_displayed);

        public void ShowNext() => DisplayedChild = _displayed + 1;
        public void ShowPrevious() => DisplayedChild = _displayed - 1;

        /// <summary>
        /// Animations are ignored, so changing the displayed child happens at once.
        /// </summary>
        public void SetInAnimation(Context context, int resourceId) { }
        public void SetOutAnimation(Context context, int resourceId) { }
        public Android.Views.Animations.Animation InAnimation { get; set; }
        public Android.Views.Animations.Animation OutAnimation { get; set; }

        internal override bool IsChildDisplayed(View child) => IndexOfChild(child) == _displayed;
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsFlipping { get; private set; }
        public int FlipInterval { get; set; } = 3000;
        public bool AutoStart { get; set; }
        /// <summary>
        /// Only the flag changes in this stub; no timer flips children every FlipInterval, as
        /// Android does.
        /// </summary>
        public void StartFlipping() => IsFlipping = true;
        public void StopFlipping() => IsFlipping = false;
        public void SetFlipInterval(int milliseconds) => FlipInterval = milliseconds;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { UpdateDate(DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day); }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { UpdateDate(DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day); }

        public int Year { get; private set; }
        /// <summary>0-based, as Android.</summary>
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public long MinDate { get; set; }
        public long MaxDate { get; set; }

        /// <summary>
        /// The date is stored as given, without Android's clamping to MinDate and MaxDate and
        /// without date-change notification.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A toast; shown toasts are recorded in <see cref="Emulator.Toasts"/>.</summary>
    public class Toast : Java.Lang.Object
    {
        private string _text;

        public Toast(Context context) { Context = context; }

        public Context Context { get; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public GravityFlags Gravity { get; private set; }

        /// <summary>The text shown: the toast's text, or the texts of its custom view.</summary>
        public string Text => _text ?? (View == null ? null : string.Join(" ", View.Traverse().OfType<TextView>().Where(t => t.Visibility == ViewStates.Visible).Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t))));

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { _text = text, Duration = duration };
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.Resources.GetString(resId), duration);

        public void SetText(string text) => _text = text;
        public void SetText(int resId) => _text = Context.GetString(resId);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => Gravity = gravity;
        public void Show() => Emulator.AddToast(this);
        /// <summary>
        /// Cancel does nothing here; on Android it hides the toast, and the toast stays in
        /// Emulator.Toasts.
        /// </summary>
        public void Cancel() { }

        public override string ToString() => Text;
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        ImeNull = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
    }
}
