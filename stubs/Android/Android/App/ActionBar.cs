// Stand-in for Android.App.ActionBar of Xamarin.Android: title, icon, home button and navigation tabs of an activity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Emulation;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.App
{
    public enum ActionBarNavigationMode
    {
        Standard = 0,
        List = 1,
        Tabs = 2,
    }

    [Flags]
    public enum ActionBarDisplayOptions
    {
        UseLogo = 1,
        ShowHome = 2,
        HomeAsUp = 4,
        ShowTitle = 8,
        ShowCustom = 16,
    }

    /// <summary>The action bar of an activity; its title is the window's action_bar_title view.</summary>
    public class ActionBar : Java.Lang.Object
    {
        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction fragmentTransaction) { FragmentTransaction = fragmentTransaction; }
            public FragmentTransaction FragmentTransaction { get; }
        }

        public interface ITabListener
        {
            void OnTabSelected(Tab tab, FragmentTransaction ft);
            void OnTabUnselected(Tab tab, FragmentTransaction ft);
            void OnTabReselected(Tab tab, FragmentTransaction ft);
        }

        public class Tab : Java.Lang.Object
        {
            private readonly ActionBar _bar;
            private ITabListener _listener;

            internal Tab(ActionBar bar) { _bar = bar; }

            public string Text { get; private set; }
            public Drawable Icon { get; private set; }
            public Java.Lang.Object Tag { get; set; }
            public int Position => _bar._tabs.IndexOf(this);

            public event EventHandler<TabEventArgs> TabSelected;
            public event EventHandler<TabEventArgs> TabUnselected;
            public event EventHandler<TabEventArgs> TabReselected;

            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) { Text = ResourceTable.GetString(resId); return this; }
            public Tab SetIcon(int resId) { Icon = new NamedDrawable(ResourceTable.GetName(resId)); return this; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetTabListener(ITabListener listener) { _listener = listener; return this; }

            /// <summary>Selects this tab (as a tap on it does).</summary>
            public void Select() => _bar.SelectTab(this);

            internal void RaiseSelected() { _listener?.OnTabSelected(this, null); TabSelected?.Invoke(this, new TabEventArgs(null)); }
            internal void RaiseUnselected() { _listener?.OnTabUnselected(this, null); TabUnselected?.Invoke(this, new TabEventArgs(null)); }
            internal void RaiseReselected() { _listener?.OnTabReselected(this, null); TabReselected?.Invoke(this, new TabEventArgs(null)); }

            public override string ToString() => Text;
        }

        private readonly Activity _activity;
        private readonly List<Tab> _tabs = new List<Tab>();
        private Tab _selected;

        internal ActionBar(Activity activity) { _activity = activity; }

        public string Title
        {
            get => _activity.Window.TitleView.Text;
            set => _activity.Window.TitleView.Text = value;
        }

        public string Subtitle { get; set; }
        public ActionBarNavigationMode NavigationMode { get; set; }
        public bool IsShowing { get; private set; } = true;
        public float Elevation { get; set; }
        public Drawable Icon { get; private set; }
        public Drawable BackgroundDrawable { get; private set; }
        public ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.ShowTitle;
        public bool HomeButtonEnabled { get; private set; }
        public Drawable HomeAsUpIndicator { get; private set; }
        public View CustomView { get; private set; }

        /// <summary>True when the home/up button shows (the device can press it as menu item "home").</summary>
        public bool DisplayHomeAsUpEnabled => DisplayOptions.HasFlag(ActionBarDisplayOptions.HomeAsUp);

        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;

        public void SetIcon(int resId) => Icon = new NamedDrawable(ResourceTable.GetName(resId));
        public void SetIcon(Drawable icon) => Icon = icon;
        /// <summary>
        /// Ignores resId here, so the logo never changes; Android's SetLogo sets the logo that
        /// shows when UseLogo is on.
        /// </summary>
        public void SetLogo(int resId) { }
        public void SetBackgroundDrawable(Drawable d) => BackgroundDrawable = d;
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = new NamedDrawable(ResourceTable.GetName(resId));
        public void SetHomeAsUpIndicator(Drawable indicator) => HomeAsUpIndicator = indicator;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => SetOption(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp);
        public void SetDisplayShowHomeEnabled(bool showHome) => SetOption(ActionBarDisplayOptions.ShowHome, showHome);
        public void SetDisplayShowTitleEnabled(bool showTitle) => SetOption(ActionBarDisplayOptions.ShowTitle, showTitle);
        public void SetDisplayUseLogoEnabled(bool useLogo) => SetOption(ActionBarDisplayOptions.UseLogo, useLogo);
        public void SetDisplayShowCustomEnabled(bool showCustom) => SetOption(ActionBarDisplayOptions.ShowCustom, showCustom);
        public void SetCustomView(View view) => CustomView = view;
        public void SetCustomView(int resId) => CustomView = _activity.LayoutInflater.Inflate(resId, null);

        private void SetOption(ActionBarDisplayOptions option, bool on) => DisplayOptions = on ? DisplayOptions | option : DisplayOptions & ~option;

        // ------------------------------------------------------------- tabs

        public IReadOnlyList<Tab> Tabs => _tabs.ToList();
        public int TabCount => _tabs.Count;
        /// <summary>
        /// Always the tab count here. Android gives the tab count only in tab mode, the list item
        /// count in list mode and 0 otherwise.
        /// </summary>
        public int NavigationItemCount => _tabs.Count;
        public Tab SelectedTab => _selected;
        public int SelectedNavigationIndex => _selected == null ? -1 : _tabs.IndexOf(_selected);

        public Tab NewTab() => new Tab(this);

        /// <summary>
        /// An index out of range gives null here; Android's getTabAt throws.
        /// </summary>
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count == 0);

        public void AddTab(Tab tab, bool setSelected)
        {
            _tabs.Add(tab);
            if (setSelected) SelectTab(tab);
        }

        /// <summary>
        /// Clears without any callback here; Android first unselects the selected tab, so its
        /// unselected callbacks run.
        /// </summary>
        public void RemoveAllTabs()
        {
            _tabs.Clear();
            _selected = null;
        }

        /// <summary>
        /// Selects whatever the NavigationMode is. Android only records the tab's position and
        /// selects nothing unless the mode is Tabs.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            if (tab == null) return;
            if (tab == _selected) { tab.RaiseReselected(); return; }
            var old = _selected;
            _selected = tab;
            old?.RaiseUnselected();
            tab.RaiseSelected();
        }

        public void SetSelectedNavigationItem(int position) => SelectTab(GetTabAt(position));
    }
}
