/*
 * Connects a swipeable list view to MvvmCross bindings. A helper reads the item template id from
 * the view's XML attributes. MvxSwipeListView wraps an MvxAdapter so that bindings can set
 * ItemsSource, ItemTemplateId, ItemClick and ItemLongClick. Its constructor reads the template id,
 * installs the adapter and then hooks the base click events; each event resolves the row's item
 * and runs the bound command.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using FortySevenDeg.SwipeListView;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using Mvx = MvvmCross.Mvx;
using MvvmCross.Platforms.Android.Binding.Views;
using System.Collections;
using System.Windows.Input;
using Android.Database;
using A = AndroidX.Fragment.App;
using AndroidX.Core;

namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public static class MvxListViewHelpers
    {
        /// <summary>
        /// Looks for requiredAttributeId among only the attributes present in attrs and returns its
        /// resource id; it returns 0 when the attribute is absent or holds no resource reference,
        /// and the typed array is recycled on every path.
        /// </summary>
        public static int ReadAttributeValue(Context context, IAttributeSet attrs, int[] groupId, int requiredAttributeId)
        {
            var ta = context.ObtainStyledAttributes(attrs, groupId);
            try
            {
                var indexCount = ta.IndexCount;
                for (var i = 0; i < indexCount; i++)
                {
                    var attrId = ta.GetIndex(i);
                    if (attrId == requiredAttributeId)
                    {
                        return ta.GetResourceId(attrId, 0);
                    }
                }
                return 0;
            }
            finally
            {
                ta.Recycle();
            }
        }
    }

   
    public class MvxSwipeListView : SwipeListView
    {
        public MvxSwipeListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxSwipeListView(Context context, IAttributeSet attrs, MvxAdapter adapter)
            : base(context, attrs)
        {
            var templateId = MvxListViewHelpers.ReadAttributeValue(
                context,
                attrs,
                MvxSingleton<IMvxAndroidBindingResource>.Instance.ListViewStylableGroupId,
                MvxSingleton<IMvxAndroidBindingResource>.Instance.ListItemTemplateId);
            adapter.ItemTemplateId = templateId;
            Adapter = adapter;

            SetupItemClickListeners();
        }

        public new MvxAdapter Adapter
        {
            get
            {
                return base.Adapter as MvxAdapter;
            }
            set
            {
                // Replacing one adapter with another copies over the items and the template id, so
                // the new adapter shows the same rows; assigning the same instance again does
                // nothing.
                var oldAdapter = this.Adapter;
                
                if (oldAdapter == value)
                    return;

                if (oldAdapter != null && value != null)
                {
                    value.ItemsSource = oldAdapter.ItemsSource;
                    value.ItemTemplateId = oldAdapter.ItemTemplateId;
                }

                base.Adapter = value;
            }
        }

		/// <summary>
		/// MvvmCross sets this property to null when the bindings are cleared.
		/// </summary>
		[MvvmCross.Binding.Attributes.MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get { return this.Adapter.ItemsSource; }
            set { this.Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get { return this.Adapter.ItemTemplateId; }
            set { this.Adapter.ItemTemplateId = value; }
        }

        public new ICommand ItemClick { get; set; }
        public new ICommand ItemLongClick { get; set; }

        protected void SetupItemClickListeners()
        {
            base.ItemClick += (sender, args) => ExecuteCommandOnItem(this.ItemClick, args.Position);
            base.ItemLongClick += (sender, args) => ExecuteCommandOnItem(this.ItemLongClick, args.Position);
        }

        /// <summary>
        /// Does nothing when no command is bound, when the row has no item or when CanExecute
        /// refuses; otherwise the command receives the item itself, not the position.
        /// </summary>
        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (command == null)
                return;

            var item = this.Adapter.GetRawItem(position);
            if (item == null)
                return;

            if (!command.CanExecute(item))
                return;

            command.Execute(item);
        }
	}
}
