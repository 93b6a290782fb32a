/*
 * Abstract base for account screens that fixes BaseView's type arguments to AccountViewModel and
 * UserCredential.
 */
using Android.App;
using Android.Content.PM;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public abstract class BaseAccountView : BaseView<AccountViewModel, UserCredential>
    {
        protected BaseAccountView()
        {
        }
    }
}
