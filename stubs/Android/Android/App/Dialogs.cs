// Stand-in for Android.App dialogs of Xamarin.Android: Dialog, AlertDialog(.Builder), ProgressDialog, DatePickerDialog — shown dialogs are recorded for the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    /// <summary>
    /// A dialog. Show() puts it on the device's screen (<see cref="Emulator.Dialogs"/>); the device
    /// presses its buttons (<see cref="PerformButton"/>), picks its items (<see cref="PerformItem"/>)
    /// or acts on the views of its window.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private IDialogInterfaceOnDismissListener _dismissListener;
        private IDialogInterfaceOnCancelListener _cancelListener;
        internal readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> ButtonMap = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        internal EventHandler<DialogClickEventArgs> ItemsHandler;
        internal List<string> ItemList;
        internal int CheckedItem = -1;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context, false);
        }

        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context)
        {
            Cancelable = cancelable;
            _cancelListener = cancelListener;
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        /// <summary>The title shown (for the device's screen).</summary>
        public string Title { get; internal set; }

        /// <summary>The message shown (for the device's screen).</summary>
        public string Message { get; internal set; }

        /// <summary>The texts of the buttons shown.</summary>
        public IReadOnlyDictionary<DialogButtonType, string> Buttons => ButtonMap.ToDictionary(p => p.Key, p => p.Value.Text);

        /// <summary>The list items shown, or null.</summary>
        public IReadOnlyList<string> Items => ItemList;

        /// <summary>The view set as the dialog's content, or null.</summary>
        public View ContentView => Window.ContentParent.ChildCount > 0 ? Window.ContentParent.GetChildAt(0) : null;

        /// <summary>
        /// A progress overlay (e.g. a busy HUD) rather than a dialog the user answers: the device shows
        /// it (<see cref="Emulator.Overlays"/>) but it is not the <see cref="Emulator.TopDialog"/> and
        /// the back key passes it by.
        /// </summary>
        public bool IsOverlay { get; set; }

        /// <summary>The activity the dialog belongs to, or null.</summary>
        public Activity OwnerActivity => Context as Activity ?? (Context as ContextWrapper)?.BaseContext as Activity;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
        public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public void SetTitle(string title) => Title = title;
        public virtual void SetMessage(string message) => Message = message;

        public void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, Window.ContentParent, true);
        }

        public void SetContentView(View view) => Window.SetContent(view);

        public View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        private bool _created;

        public virtual void Show()
        {
            if (IsShowing) { Window.IsShowing = true; return; }
            var owner = OwnerActivity;
            if (owner != null && (owner.IsDestroyed))
                throw new WindowManagerBadTokenException("Unable to add window -- token for " + owner.GetType().Name + " is not valid; is your activity running?");
            if (!_created) { _created = true; OnCreate(null); }
            IsShowing = true;
            Window.IsShowing = true;
            owner?.Dialogs.Add(this);
            Emulator.AddDialog(this);
            OnStart();
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            Window.IsShowing = false;
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            DismissSilently();
            OnStop();
            _dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void DismissSilently()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Window.IsShowing = false;
            OwnerActivity?.Dialogs.Remove(this);
            Emulator.RemoveDialog(this);
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>The device presses a button: its handler runs and the dialog closes.</summary>
        public bool PerformButton(DialogButtonType which)
        {
            if (!IsShowing || !ButtonMap.TryGetValue(which, out var button)) return false;
            button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
            return true;
        }

        /// <summary>The device picks a list item: its handler runs and the dialog closes.</summary>
        public bool PerformItem(int index)
        {
            if (!IsShowing || ItemList == null || index < 0 || index >= ItemList.Count) return false;
            CheckedItem = index;
            ItemsHandler?.Invoke(this, new DialogClickEventArgs(index));
            Dismiss();
            return true;
        }
    }

    public class WindowManagerBadTokenException : Java.Lang.RuntimeException
    {
        public WindowManagerBadTokenException(string message) : base(message) { }
    }

    /// <summary>What an alert dialog builder collects, shared by the platform and AppCompat builders.</summary>
    internal sealed class AlertParams
    {
        public string Title;
        public string Message;
        public Drawable Icon;
        public bool Cancelable = true;
        public View View;
        public int ViewLayout;
        public IDialogInterfaceOnDismissListener DismissListener;
        public IDialogInterfaceOnCancelListener CancelListener;
        public readonly Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)> Buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        public List<string> Items;
        public int CheckedItem = -1;
        public EventHandler<DialogClickEventArgs> ItemsHandler;

        public void Apply(Dialog dialog)
        {
            dialog.Title = Title;
            dialog.Message = Message;
            dialog.SetCancelable(Cancelable);
            foreach (var pair in Buttons) dialog.ButtonMap[pair.Key] = pair.Value;
            dialog.ItemList = Items;
            dialog.CheckedItem = CheckedItem;
            dialog.ItemsHandler = ItemsHandler;
            if (DismissListener != null) dialog.SetOnDismissListener(DismissListener);
            if (CancelListener != null) dialog.SetOnCancelListener(CancelListener);
            if (View != null) dialog.SetContentView(View);
            else if (ViewLayout != 0) dialog.SetContentView(ViewLayout);
        }
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => ButtonMap[(DialogButtonType)whichButton] = (text, handler);
        public void SetView(View view) => SetContentView(view);
        public void SetIcon(int resId) { }

        public Button GetButton(int whichButton)
        {
            if (!ButtonMap.TryGetValue((DialogButtonType)whichButton, out var button)) return null;
            var view = new Button(Context) { Text = button.Text };
            view.Click += (s, e) => PerformButton((DialogButtonType)whichButton);
            return view;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertParams _p = new AlertParams();
            private readonly int _theme;

            public Builder(Context context) { Context = context; }
            public Builder(Context context, int themeResId) { Context = context; _theme = themeResId; }

            public Context Context { get; }

            private string Text(int id) => Context.GetString(id);

            public Builder SetTitle(string title) { _p.Title = title; return this; }
            public Builder SetTitle(int titleId) { _p.Title = Text(titleId); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence title) { _p.Title = title?.ToString(); return this; }
            public Builder SetMessage(string message) { _p.Message = message; return this; }
            public Builder SetMessage(int messageId) { _p.Message = Text(messageId); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence message) { _p.Message = message?.ToString(); return this; }
            public Builder SetIcon(int iconId) { _p.Icon = new NamedDrawable(ResourceTable.GetName(iconId)); return this; }
            public Builder SetIcon(Drawable icon) { _p.Icon = icon; return this; }
            public Builder SetCancelable(bool cancelable) { _p.Cancelable = cancelable; return this; }
            public Builder SetView(View view) { _p.View = view; return this; }
            public Builder SetView(int layoutResId) { _p.ViewLayout = layoutResId; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { _p.DismissListener = listener; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { _p.CancelListener = listener; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _p.Buttons[DialogButtonType.Positive] = (text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _p.Buttons[DialogButtonType.Negative] = (text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _p.Buttons[DialogButtonType.Neutral] = (text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Text(textId), handler);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _p.Items = items?.ToList(); _p.ItemsHandler = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Context.Resources.GetStringArray(itemsId), handler);
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { _p.Items = items?.ToList(); _p.CheckedItem = checkedItem; _p.ItemsHandler = handler; return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context, _theme);
                _p.Apply(dialog);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }

    /// <summary>A date picker dialog; the device sets its date and presses OK.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Date = new DateTime(year, monthOfYear + 1, dayOfMonth); }
            public DateTime Date { get; }
        }

        private readonly IOnDateSetListener _listener;
        private readonly EventHandler<DateSetEventArgs> _handler;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            _listener = listener;
            Init(year, month, dayOfMonth);
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _handler = callBack;
            Init(year, monthOfYear, dayOfMonth);
        }

        private void Init(int year, int month, int day)
        {
            DatePicker = new DatePicker(Context);
            DatePicker.UpdateDate(year, month, day);
            SetContentView(DatePicker);
            ButtonMap[DialogButtonType.Positive] = (ResourceTable.GetString(ResourceTable.GetAndroidId("string", "ok")), (s, e) => NotifyDateSet());
            ButtonMap[DialogButtonType.Negative] = (ResourceTable.GetString(ResourceTable.GetAndroidId("string", "cancel")), null);
        }

        public DatePicker DatePicker { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public void UpdateDate(DateTime date) => DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);

        private void NotifyDateSet()
        {
            _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            _handler?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
        }
    }
}
