/*
 * Makes a tapped stretch of Android text run a bound command, and defines the event data for
 * drawer events: the drawer view, how far it has slid, and its new state.
 */
using System;
using System.Windows.Input;
using Android.Text.Style;
using Android.Views;
using AndroidX.Core.Content;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public class CustomClickAbleSpan : ClickableSpan
    {
        private ICommand command;

        public CustomClickAbleSpan(ICommand command)
        {
            this.command = command;
        }
        public override void OnClick(View widget)
        {
            // The command always gets null as its parameter, so any command bound here must not
            // need one.
            command.Execute(null);
        }
    }
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; } = null;
        public float SlideOffset { get; set; } = 0;
        public int NewState { get; set; } = 0;
    }
}
