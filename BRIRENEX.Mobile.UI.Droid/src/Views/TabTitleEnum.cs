/*
 * Enumeration of the three task tab titles, with values 0, 1 and 2.
 */
namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public enum TabTitleEnum
    {
        New,
        Accepted,
        Rejected
    }
}
