// Stand-in for MvvmCross.Platforms.Android.Binding.Views: MvxAdapter (item views from an item template bound to their item), MvxListItemView, MvxListView.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        int DropDownItemTemplateId { get; set; }
        object GetRawItem(int position);
        int GetPosition(object value);
        void NotifyDataSetChanged();
    }

    public interface IMvxListItemView
    {
        int TemplateId { get; }
        object DataContext { get; set; }
        View Content { get; }
    }

    /// <summary>
    /// An item's view: the item template inflated with its own binding context whose DataContext is
    /// the item (a template id of 0 shows the item's text).
    /// </summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            BindingContext = bindingContext;
            // A template id of 0 gives an MvxListItemView holding a TextView of the item's text in
            // this stub; the MvvmCross adapter instead shows such an item in a plain Android text
            // view that has no binding context.
            if (templateId != 0)
            {
                Content = bindingContext.BindingInflate(templateId, this, false);
                AddView(Content);
            }
            else
            {
                Content = new TextView(context) { Text = dataContext?.ToString() ?? "" };
                AddView(Content);
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public int TemplateId { get; }

        public View Content { get; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                BindingContext.DataContext = value;
                if (TemplateId == 0 && Content is TextView text) text.Text = value?.ToString() ?? "";
            }
        }

        public override string ToString() => "item " + DataContext;
    }

    /// <summary>An adapter over ItemsSource (an IEnumerable, watched when it is an INotifyCollectionChanged).</summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private IEnumerable _itemsSource;
        private int _itemTemplateId;

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContextHelpers.Current()) { }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, new ContextInflaterHolder(context));
        }

        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private sealed class ContextInflaterHolder : IMvxLayoutInflaterHolder
        {
            private readonly Context _context;
            public ContextInflaterHolder(Context context) { _context = context; }
            public LayoutInflater LayoutInflater => (_context as global::Android.App.Activity)?.LayoutInflater ?? LayoutInflater.From(_context);
        }

        public Context Context { get; }

        public IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId
        {
            get => _itemTemplateId;
            set
            {
                if (_itemTemplateId == value) return;
                _itemTemplateId = value;
                if (_itemsSource != null) NotifyDataSetChanged();
            }
        }

        public int DropDownItemTemplateId { get; set; }

        [MvxSetToNullAfterBinding]
        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value)) return;
            if (_itemsSource is INotifyCollectionChanged oldObservable) oldObservable.CollectionChanged -= OnItemsSourceCollectionChanged;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newObservable) newObservable.CollectionChanged += OnItemsSourceCollectionChanged;
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Looper.MainLooper.IsCurrentThread || Looper.MainLooper.Thread == null) NotifyDataSetChanged();
            else new Handler(Looper.MainLooper).Post(NotifyDataSetChanged);
        }

        public override int Count
        {
            get
            {
                switch (_itemsSource)
                {
                    case null: return 0;
                    case ICollection collection: return collection.Count;
                    default: return _itemsSource.Cast<object>().Count();
                }
            }
        }

        public virtual object GetRawItem(int position)
        {
            switch (_itemsSource)
            {
                case null: return null;
                case IList list: return position >= 0 && position < list.Count ? list[position] : null;
                default: return _itemsSource.Cast<object>().ElementAtOrDefault(position);
            }
        }

        public virtual int GetPosition(object value)
        {
            var index = 0;
            foreach (var item in _itemsSource ?? Enumerable.Empty<object>())
            {
                if (Equals(item, value)) return index;
                index++;
            }
            return -1;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = GetRawItem(position);
            return item as Java.Lang.Object ?? new Java.Lang.JavaObjectWrapper(item);
        }

        public override long GetItemId(int position) => position;

        public override bool HasStableIds => true;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent, ItemTemplateId);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) =>
            GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            if (_itemsSource == null) return null;
            var source = GetRawItem(position);
            return GetBindableView(convertView, source, parent, templateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (convertView is IMvxListItemView itemView && itemView.TemplateId == templateId)
            {
                itemView.DataContext = dataContext;
                return convertView;
            }
            return (View)CreateBindableView(dataContext, parent, templateId);
        }

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
        {
            return new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
        }
    }

    /// <summary>A list bound through an MvxAdapter: ItemsSource, local:MvxItemTemplate, and ItemClick/ItemLongClick commands run with the item.</summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }

        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                adapter.ItemTemplateId = itemTemplateId;
                Adapter = adapter;
            }
            SetupItemClickListeners();
        }

        protected MvxListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var existing = Adapter;
                if (existing == value) return;
                if (existing != null && value != null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }
                base.Adapter = value;
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set { if (Adapter != null) Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set { if (Adapter != null) Adapter.ItemTemplateId = value; }
        }

        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }

        protected void SetupItemClickListeners()
        {
            base.ItemClick += (sender, args) => ExecuteCommandOnItem(ItemClick, args.Position);
            base.ItemLongClick += (sender, args) => ExecuteCommandOnItem(ItemLongClick, args.Position);
        }

        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (command == null) return;
            var item = Adapter?.GetRawItem(position);
            if (item == null) return;
            if (!command.CanExecute(item)) return;
            command.Execute(item);
        }
    }

    /// <summary>A spinner bound through an MvxAdapter: ItemsSource, SelectedItem (two-way) and HandleItemSelected.</summary>
    public class MvxSpinner : Spinner
    {
        private object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var adapter = new MvxAdapter(context)
            {
                ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs),
                DropDownItemTemplateId = MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs),
            };
            Adapter = adapter;
            ItemSelected += (sender, args) =>
            {
                var item = adapter.GetRawItem(args.Position);
                if (Equals(item, _selectedItem)) return;
                _selectedItem = item;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                var command = HandleItemSelected;
                if (command != null && command.CanExecute(item)) command.Execute(item);
            };
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set => base.Adapter = value;
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set { if (Adapter != null) Adapter.ItemsSource = value; }
        }

        public new object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                var position = Adapter?.GetPosition(value) ?? -1;
                if (position >= 0) SetSelection(position);
            }
        }

        public event EventHandler SelectedItemChanged;

        public ICommand HandleItemSelected { get; set; }
    }
}
