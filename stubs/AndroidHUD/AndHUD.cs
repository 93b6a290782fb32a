// Stand-in for AndHUD (AndroidHUD): Show/Dismiss a progress HUD, recorded as an overlay dialog the device shows.
using System;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.OS;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3,
    }

    public enum HudKind
    {
        Progress,
        Success,
        Error,
        Toast,
    }

    /// <summary>
    /// The HUD: Show puts one overlay dialog on screen (updating its text if one is already up), Dismiss
    /// takes it away, a timeout dismisses it by itself. Calls from other threads run on the main looper.
    /// </summary>
    public class AndHUD
    {
        private readonly object _lock = new object();
        private int _generation;

        public static AndHUD Shared { get; } = new AndHUD();

        /// <summary>The last HUD dialog (still set after it is dismissed).</summary>
        public Dialog CurrentDialog { get; private set; }

        /// <summary>True while a HUD is on screen.</summary>
        public bool IsShowing => CurrentDialog?.IsShowing ?? false;

        /// <summary>The text of the HUD on screen, or null.</summary>
        public string Status => IsShowing ? CurrentDialog.Message : null;

        public HudKind Kind { get; private set; }

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
            Action clickCallback = null, bool centered = true, Action cancelCallback = null, Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null)
        {
            OnMain(() => ShowHud(context, HudKind.Progress, status, timeout, cancelCallback, prepareDialogCallback, dialogShownCallback));
        }

        public void ShowSuccess(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
            Action clickCallback = null, Action cancelCallback = null, Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null)
        {
            OnMain(() => ShowHud(context, HudKind.Success, status, timeout ?? TimeSpan.FromSeconds(2), cancelCallback, prepareDialogCallback, dialogShownCallback));
        }

        public void ShowError(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
            Action clickCallback = null, Action cancelCallback = null, Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null)
        {
            OnMain(() => ShowHud(context, HudKind.Error, status, timeout ?? TimeSpan.FromSeconds(2), cancelCallback, prepareDialogCallback, dialogShownCallback));
        }

        public void ShowToast(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, bool centered = true,
            Action clickCallback = null, Action cancelCallback = null, Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null)
        {
            OnMain(() => ShowHud(context, HudKind.Toast, status, timeout ?? TimeSpan.FromSeconds(2), cancelCallback, prepareDialogCallback, dialogShownCallback));
        }

        public void Dismiss(Context context = null)
        {
            OnMain(() =>
            {
                Dialog dialog;
                lock (_lock)
                {
                    dialog = CurrentDialog;
                    _generation++;
                }
                if (dialog != null && dialog.IsShowing) dialog.Dismiss();
            });
        }

        private void ShowHud(Context context, HudKind kind, string status, TimeSpan? timeout, Action cancelCallback, Action<Dialog> prepare, Action<Dialog> shown)
        {
            Dialog dialog;
            int generation;
            lock (_lock)
            {
                dialog = CurrentDialog;
                generation = ++_generation;
            }
            try
            {
                if (dialog == null || !dialog.IsShowing || dialog.Context != context)
                {
                    if (dialog != null && dialog.IsShowing) dialog.Dismiss();
                    dialog = new Dialog(context ?? Application.Context) { IsOverlay = true };
                    dialog.SetCancelable(cancelCallback != null);
                    if (cancelCallback != null) dialog.CancelEvent += (s, e) => cancelCallback();
                    prepare?.Invoke(dialog);
                    dialog.SetMessage(status);
                    lock (_lock) CurrentDialog = dialog;
                    dialog.Show();
                    shown?.Invoke(dialog);
                }
                else
                {
                    dialog.SetMessage(status);
                }
                Kind = kind;
            }
            catch (Exception e)
            {
                Emulator.Log("AndHUD", "W HUD not shown: " + e.Message);
                return;
            }
            if (timeout.HasValue)
            {
                var shownDialog = dialog;
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    lock (_lock) { if (generation != _generation) return; }
                    if (shownDialog.IsShowing) shownDialog.Dismiss();
                }, (long)timeout.Value.TotalMilliseconds);
            }
        }

        private static void OnMain(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }
    }
}
