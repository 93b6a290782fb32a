// Stand-in for Android.Text (and .Style, .Method, .Format) of Xamarin.Android: spannable text, spans, movement methods, text-change events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;

namespace Android.Text
{
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        Paragraph = 51,
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextFlagMultiLine = 131072,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        int GetSpanStart(Java.Lang.Object what);
        int GetSpanEnd(Java.Lang.Object what);
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class kind);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        IEditable Append(string text);
        void Clear();
    }

    internal sealed class Span
    {
        public Java.Lang.Object What;
        public int Start;
        public int End;
        public SpanTypes Flags;
    }

    /// <summary>Text with spans (click, colour, style), as SpannableStringBuilder.</summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private string _text;
        internal readonly List<Span> Spans = new List<Span>();

        public SpannableStringBuilder() { _text = ""; }
        public SpannableStringBuilder(string text) { _text = text ?? ""; }
        public SpannableStringBuilder(Java.Lang.ICharSequence text)
        {
            _text = text?.ToString() ?? "";
            if (text is SpannableStringBuilder other) Spans.AddRange(other.Spans.Select(s => new Span { What = s.What, Start = s.Start, End = s.End, Flags = s.Flags }));
        }

        public int Length() => _text.Length;
        public char CharAt(int index) => _text[index];
        public override string ToString() => _text;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end) throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            Spans.RemoveAll(s => ReferenceEquals(s.What, what));
            Spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
        }

        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => ReferenceEquals(s.What, what));
        public int GetSpanStart(Java.Lang.Object what) => Spans.FirstOrDefault(s => ReferenceEquals(s.What, what))?.Start ?? -1;
        public int GetSpanEnd(Java.Lang.Object what) => Spans.FirstOrDefault(s => ReferenceEquals(s.What, what))?.End ?? -1;
        /// <summary>
        /// The kind argument is ignored and spans of every type that overlap the range are
        /// returned, whereas Android returns only spans of the given class.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class kind) => Spans.Where(s => s.Start < end && s.End > start).Select(s => s.What).ToArray();

        /// <summary>
        /// Flags are stored but never acted on, so no span grows on Append, unlike Android, where a
        /// span whose inclusive end touches the end of the text grows with appended text.
        /// </summary>
        public IEditable Append(string text) { _text += text ?? ""; return this; }

        public SpannableStringBuilder Append(Java.Lang.ICharSequence text)
        {
            var offset = _text.Length;
            _text += text?.ToString() ?? "";
            if (text is SpannableStringBuilder other)
                Spans.AddRange(other.Spans.Select(s => new Span { What = s.What, Start = s.Start + offset, End = s.End + offset, Flags = s.Flags }));
            return this;
        }

        public void Clear() { _text = ""; Spans.Clear(); }
    }

    /// <summary>
    /// Here SpannableString derives from the builder and so can be appended to and cleared, unlike
    /// Android, where SpannableString has fixed text and is not a SpannableStringBuilder.
    /// </summary>
    public class SpannableString : SpannableStringBuilder
    {
        public SpannableString(string text) : base(text) { }
        public SpannableString(Java.Lang.ICharSequence text) : base(text) { }
    }

    public interface ITextWatcher
    {
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

}

namespace Java.Lang
{
    public class Class : Object
    {
        public Class(System.Type type) { Type = type; }
        public System.Type Type { get; }
        public static Class FromType(System.Type type) => new Class(type);
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message) { }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    /// <summary>A clickable span: the device's tap on the text view runs OnClick.</summary>
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
        /// <summary>
        /// The empty body leaves the paint unchanged, unlike Android, whose default colours
        /// clickable text with the link colour and underlines it.
        /// </summary>
        public virtual void UpdateDrawState(TextPaint ds) { }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public ForegroundColorSpan(int color) { ForegroundColor = new Color(color); }
        public Color ForegroundColor { get; }
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { BackgroundColor = color; }
        public Color BackgroundColor { get; }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public interface ITransformationMethod
    {
    }

    /// <summary>Makes clickable spans in a text view respond to taps.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}

namespace Android.Text.Format
{
    public static class DateUtils
    {
        public const long SecondInMillis = 1000;
        public const long MinuteInMillis = 60000;
        public const long HourInMillis = 3600000;
        public const long DayInMillis = 86400000;
    }
}

namespace Android.Text
{
    public class TextPaint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool UnderlineText { get; set; }
    }
}
