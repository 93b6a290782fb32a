/*
 * Supplies a ListView with rows showing strings from a list it holds by reference, not by copy.
 * GetView inflates money_filter_listview_item only when no recycled row is given, then sets its
 * moneyItem text. Item ids are just positions.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using Java.Lang;

namespace BRIRENEX.Mobile.UI.Droid
{
	public class MoneyListviewAdapter : BaseAdapter<string>
	{
		List<string> mItems;
		Context mContext;

		public MoneyListviewAdapter(Context context, List<string> items)
		{
			mItems = items;
			mContext = context;
		}

		public override string this[int position]
		{
			get { return mItems[position]; }
		}

		public override int Count
		{
			get { return mItems.Count; }
		}

		public override long GetItemId(int position)
		{
			// The id is the position, so ids shift whenever items are inserted or removed.
			return position;
		}
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView;

			if (row == null)
			{
				row = LayoutInflater.From(mContext).Inflate(Resource.Layout.money_filter_listview_item, null, false);
			}

			var TextViewItem = row.FindViewById<TextView>(Resource.Id.moneyItem);
			TextViewItem.Text = mItems[position];

			return row;
		}
	}
}
