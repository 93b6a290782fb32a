// Stand-in for Android.Views.Animations of Xamarin.Android: animations run to their end on the next main-loop turn.
using System;
using Android.Content;
using Android.Emulation;
using Android.OS;

namespace Android.Views.Animations
{
    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
        public void Clear() => Alpha = 1f;
    }

    /// <summary>
    /// An animation. Started on a view it runs at once to its end on the next turn of the main loop:
    /// AnimationStart, ApplyTransformation(0) and (1), AnimationEnd.
    /// </summary>
    public class Animation : Java.Lang.Object
    {
        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public interface IAnimationListener
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        private IAnimationListener _listener;
        private int _run;

        public Animation() { }
        public Animation(Context context, Android.Util.IAttributeSet attrs) { }

        internal string Name { get; set; }

        /// <summary>
        /// Duration, StartOffset and RepeatCount are stored but never read, and AnimationRepeat
        /// never fires, whereas on Android they set timing and repetition.
        /// </summary>
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; }
        public int RepeatCount { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public void SetAnimationListener(IAnimationListener listener) => _listener = listener;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }

        public void Start() { HasStarted = false; HasEnded = false; }

        public void Cancel()
        {
            _run++;
            if (HasStarted && !HasEnded) End();
        }

        internal void Run(View view)
        {
            var run = ++_run;
            HasStarted = false;
            HasEnded = false;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (run != _run) return;
                HasStarted = true;
                _listener?.OnAnimationStart(this);
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                var t = new Transformation();
                Initialize(view.Width, view.Height, 0, 0);
                ApplyTransformation(0f, t);
                ApplyTransformation(1f, t);
                End();
            });
        }

        private void End()
        {
            HasEnded = true;
            _listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }
    }

    public class AlphaAnimation : Animation
    {
        private readonly float _from;
        private readonly float _to;

        public AlphaAnimation(float fromAlpha, float toAlpha) { _from = fromAlpha; _to = toAlpha; }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            t.Alpha = _from + (_to - _from) * interpolatedTime;
        }
    }

    public static class AnimationUtils
    {
        /// <summary>An animation resource (Resources/anim); it runs like any other animation.</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            // The XML is not read: the result is a plain Animation that changes nothing, whereas
            // Android builds the set, alpha, scale or translate animation the file describes.
            return new Animation { Name = ResourceTable.GetName(id) };
        }
    }
}
