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

        /// <summary>
        /// Icon is not carried over, so an icon set on a builder never reaches the dialog here,
        /// whereas Android's AlertDialog shows the builder's icon in its title area.
        /// </summary>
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

    /// <summary>The AlertDialog.Builder of the platform and of AppCompat: it collects the dialog's parts, then makes the dialog (NewDialog) and applies them.</summary>
    public abstract class AlertDialogBuilderBase<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertDialogBuilderBase<TBuilder, TDialog> where TDialog : Dialog
    {
        private readonly AlertParams _p = new AlertParams();
        private readonly int _theme;

        private protected AlertDialogBuilderBase(Context context, int themeResId) { Context = context; _theme = themeResId; }

        public Context Context { get; }

        private protected abstract TDialog NewDialog(Context context, int themeResId);

        private protected TBuilder With(Action<AlertParams> set) { set(_p); return (TBuilder)this; }

        private string Text(int id) => Context.GetString(id);

        public TBuilder SetTitle(string title) => With(p => p.Title = title);
        public TBuilder SetTitle(int titleId) => SetTitle(Text(titleId));
        public TBuilder SetMessage(string message) => With(p => p.Message = message);
        public TBuilder SetMessage(int messageId) => SetMessage(Text(messageId));
        public TBuilder SetIcon(int iconId) => With(p => p.Icon = new NamedDrawable(ResourceTable.GetName(iconId)));
        public TBuilder SetCancelable(bool cancelable) => With(p => p.Cancelable = cancelable);
        public TBuilder SetView(View view) => With(p => p.View = view);
        public TBuilder SetView(int layoutResId) => With(p => p.ViewLayout = layoutResId);
        public TBuilder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => With(p => p.DismissListener = listener);
        public TBuilder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => With(p => p.CancelListener = listener);

        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(p => p.Buttons[DialogButtonType.Positive] = (text, handler));
        public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(p => p.Buttons[DialogButtonType.Negative] = (text, handler));
        public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => With(p => p.Buttons[DialogButtonType.Neutral] = (text, handler));
        public TBuilder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Text(textId), handler);

        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => With(p => { p.Items = items?.ToList(); p.ItemsHandler = handler; });

        public TDialog Create()
        {
            var dialog = NewDialog(Context, _theme);
            _p.Apply(dialog);
            return dialog;
        }

        public TDialog Show()
        {
            var dialog = Create();
            dialog.Show();
            return dialog;
        }
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => ButtonMap[(DialogButtonType)whichButton] = (text, handler);
        public void SetView(View view) => SetContentView(view);
        /// <summary>
        /// The body is empty, so the icon is dropped; on Android this sets the icon in the dialog's
        /// title area.
        /// </summary>
        public void SetIcon(int resId) { }

        /// <summary>
        /// Each call returns a new Button built from the stored text, and its Click presses the
        /// dialog button; Android instead returns the button view inside the dialog's own layout,
        /// the same view on every call, and null while the dialog has not been created.
        /// </summary>
        public Button GetButton(int whichButton)
        {
            if (!ButtonMap.TryGetValue((DialogButtonType)whichButton, out var button)) return null;
            var view = new Button(Context) { Text = button.Text };
            view.Click += (s, e) => PerformButton((DialogButtonType)whichButton);
            return view;
        }

        public class Builder : AlertDialogBuilderBase<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, 0) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }

            private protected override AlertDialog NewDialog(Context context, int themeResId) => new AlertDialog(context, themeResId);

            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
            public Builder SetIcon(Drawable icon) => With(p => p.Icon = icon);
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Context.Resources.GetStringArray(itemsId), handler);
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => With(p => { p.Items = items?.ToList(); p.CheckedItem = checkedItem; p.ItemsHandler = handler; });
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;

        /// <summary>
        /// The dialog stays cancelable and Indeterminate stays true here; Android's three-argument
        /// ProgressDialog.show gives a dialog that is not cancelable.
        /// </summary>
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
