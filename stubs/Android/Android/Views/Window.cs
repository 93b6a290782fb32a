// Stand-in for Android.Views windows, menus, keys and constants of Xamarin.Android: Window, Display, IWindowManager, IMenu/IMenuItem, MenuInflater.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        AxisSpecified = 1,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Center = 17,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        Secure = 0x2000,
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    public class Display : Java.Lang.Object
    {
        internal static readonly Display Default = new Display();

        /// <summary>The device stays in its natural (portrait) orientation.</summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public int Width => DisplayMetrics.Current.WidthPixels;
        public int Height => DisplayMetrics.Current.HeightPixels;
        public int DisplayId => 0;

        public void GetSize(Point outSize)
        {
            outSize.X = Width;
            outSize.Y = Height;
        }

        /// <summary>
        /// This leaves outMetrics unchanged, whereas Android fills it with the display's metrics.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();
        public Display DefaultDisplay => Display.Default;
    }

    /// <summary>
    /// A window: the decor view of an activity (action bar title + content) or of a dialog. The device
    /// reads what is on screen from <see cref="DecorView"/>.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context, bool withTitle)
        {
            Context = context;
            DecorView = new FrameLayoutRoot(context);
            DecorView.AttachedWindow = this;
            if (withTitle)
            {
                TitleView = new Android.Widget.TextView(context) { Id = Emulator.ActionBarTitleId ? ResourceTable.GetAndroidId("id", "action_bar_title") : 0 };
                DecorView.AddView(TitleView);
            }
            ContentParent = new FrameLayoutRoot(context) { Id = ResourceTable.GetAndroidId("id", "content") };
            DecorView.AddView(ContentParent);
        }

        private sealed class FrameLayoutRoot : Android.Widget.FrameLayout
        {
            public FrameLayoutRoot(Context context) : base(context) { }
        }

        public Context Context { get; }

        /// <summary>The root of the window's views.</summary>
        public ViewGroup DecorView { get; }

        /// <summary>The frame that SetContentView fills (android.R.id.content).</summary>
        public ViewGroup ContentParent { get; }

        /// <summary>The action bar's title view (android id "action_bar_title"), or null for a dialog.</summary>
        public Android.Widget.TextView TitleView { get; }

        /// <summary>True while the window is on screen (its activity is started, or its dialog is showing).</summary>
        public bool IsShowing { get; internal set; }

        public Drawable BackgroundDrawable { get; private set; }
        public int LayoutWidth { get; private set; } = ViewGroup.LayoutParams.MatchParent;
        public int LayoutHeight { get; private set; } = ViewGroup.LayoutParams.WrapContent;
        public WindowManagerFlags Flags { get; private set; }

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = new NamedDrawable(ResourceTable.GetName(resId));

        public void SetLayout(int width, int height)
        {
            LayoutWidth = width;
            LayoutHeight = height;
        }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        /// <summary>
        /// The mode is ignored, since this stub has no soft keyboard.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }
        public void SetTitle(Java.Lang.ICharSequence title) { if (TitleView != null) TitleView.Text = title?.ToString(); }

        public View FindViewById(int id) => DecorView.FindViewById(id);

        internal void SetContent(View view)
        {
            ContentParent.RemoveAllViews();
            if (view != null)
            {
                if (view.ParentGroup != null) view.ParentGroup.RemoveView(view);
                ContentParent.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Menu = 82,
        Enter = 66,
        Del = 67,
        Search = 84,
        Tab = 61,
        Space = 62,
        DpadUp = 19,
        DpadDown = 20,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public static class Menu
    {
        public const int None = 0;
        public const int First = 1;
        public const int CategoryContainer = 65536;
        public const int CategorySystem = 131072;
        public const int CategorySecondary = 196608;
        public const int CategoryAlternative = 262144;
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void SetGroupVisible(int group, bool visible);
        void Clear();
        int Size();
        bool HasVisibleItems { get; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        Drawable Icon { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
    }

    /// <summary>An options menu: the items the action bar shows (the device lists and selects them).</summary>
    public class MenuImpl : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItemImpl> _items = new List<MenuItemImpl>();

        /// <summary>The items, in the order Android shows them.</summary>
        public IReadOnlyList<MenuItemImpl> Items => _items.OrderBy(i => i.Order).ToList();

        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, ResourceTable.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title) => Add(groupId, itemId, order, title?.ToString());

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(this, groupId, itemId, order, title);
            _items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
        public void RemoveGroup(int groupId) => _items.RemoveAll(i => i.GroupId == groupId);
        public void SetGroupVisible(int group, bool visible) { foreach (var i in _items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public void Clear() => _items.Clear();
        public int Size() => _items.Count;
        public bool HasVisibleItems => _items.Any(i => i.IsVisible);
    }

    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        internal MenuItemImpl(MenuImpl menu, int groupId, int itemId, int order, string title)
        {
            Menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Title = title;
        }

        public MenuImpl Menu { get; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public Drawable Icon { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }

        /// <summary>The name of the item's id in Resource.Id (or "home"), or null.</summary>
        public string IdName => ItemId == 0 ? null : ResourceTable.GetName(ItemId);

        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = ResourceTable.GetString(title); return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : new NamedDrawable(ResourceTable.GetName(iconRes) ?? iconRes.ToString()); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }

        public override string ToString() => (IdName ?? ItemId.ToString()) + " \"" + Title + "\"";
    }

    /// <summary>Fills a menu from Resources/menu/&lt;name&gt;.xml.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { Context = context; }

        public Context Context { get; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = ResourceTable.LoadXml(menuRes, "menu");
            Fill(doc.Root, menu, 0);
        }

        private static void Fill(XElement parent, IMenu menu, int groupId)
        {
            if (parent == null) return;
            XNamespace android = LayoutAttributeSet.AndroidNamespace;
            foreach (var element in parent.Elements())
            {
                switch (element.Name.LocalName)
                {
                    // Only a group's visible attribute is applied here, whereas Android also reads
                    // a group's enabled and checkableBehavior attributes.
                    case "group":
                        var gid = ResourceTable.ResolveReference((string)element.Attribute(android + "id"));
                        Fill(element, menu, gid);
                        if ((string)element.Attribute(android + "visible") == "false") menu.SetGroupVisible(gid, false);
                        break;
                    // Elements inside an item are not read, so the nested menu that Android would
                    // build as a submenu is not created.
                    case "item":
                        var id = ResourceTable.ResolveReference((string)element.Attribute(android + "id"));
                        int.TryParse((string)element.Attribute(android + "orderInCategory"), out var order);
                        var title = ResourceTable.ResolveText((string)element.Attribute(android + "title"));
                        var item = menu.Add(groupId, id, order, title);
                        var icon = (string)element.Attribute(android + "icon");
                        if (icon != null) item.SetIcon(View.DrawableFromValue(icon));
                        if ((string)element.Attribute(android + "visible") == "false") item.SetVisible(false);
                        if ((string)element.Attribute(android + "enabled") == "false") item.SetEnabled(false);
                        if ((string)element.Attribute(android + "checkable") == "true") item.SetCheckable(true);
                        if ((string)element.Attribute(android + "checked") == "true") item.SetChecked(true);
                        // Only ifRoom, always and withText are mapped, so collapseActionView,
                        // which Android also accepts, is dropped.
                        var show = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "showAsAction")?.Value ?? "";
                        var flags = ShowAsAction.Never;
                        if (show.Contains("ifRoom")) flags |= ShowAsAction.IfRoom;
                        if (show.Contains("always")) flags |= ShowAsAction.Always;
                        if (show.Contains("withText")) flags |= ShowAsAction.WithText;
                        item.SetShowAsAction(flags);
                        break;
                }
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    /// <summary>The soft keyboard; there is none to show.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();
        /// <summary>
        /// Nothing is hidden and true is always returned, whereas Android's result reflects whether
        /// the request to hide the keyboard was processed.
        /// </summary>
        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags) => true;
    }
}
