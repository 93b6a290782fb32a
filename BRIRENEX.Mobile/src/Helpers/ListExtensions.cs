/*
 * Adds each item of the sequence to any IList<T> with one Add call per item, in enumeration order.
 */
using System.Collections.Generic;
namespace BRIRENEX.Mobile.Helpers
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {

            foreach (T item in collection)
            {
                list.Add(item);
            }
        }
    }
}
