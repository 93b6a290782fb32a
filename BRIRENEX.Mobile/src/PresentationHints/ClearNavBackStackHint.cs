/*
 * Presentation hint built with a null bundle; it carries no data beyond its type.
 */
using MvvmCross.ViewModels;

namespace BRIRENEX.Mobile.PresentationHints
{
    public class ClearNavBackStackHint : MvxPresentationHint
    {
        public ClearNavBackStackHint() : base((MvxBundle)null) { }
    }
}
