using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Enables two-level data binding of groupings.
/// Grouped objects in the outer list are of this type, which
/// has a Key property and behaves like a list containing the items
/// with this key.
/// </summary>
namespace BRIRENEX.Mobile.Helpers
{
	/// <summary>
	/// The items are copied at construction, so later changes to the source sequence do not show
	/// here.
	/// </summary>
	public class KeyedList<TKey, TItem> : List<TItem>
{
    public KeyedList(TKey key, IEnumerable<TItem> items)
        : base(items)
    {
        Key = key;
    }

    /// <summary>
    /// Takes its key from the grouping, as produced by GroupBy.
    /// </summary>
    public KeyedList(IGrouping<TKey, TItem> grouping)
        : base(grouping)
    {
        Key = grouping.Key;
    }

    public TKey Key { get; protected set; }
}
}
