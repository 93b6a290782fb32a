using Android.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using ModernHttpClient;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.UI;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using FortySevenDeg.SwipeListViewLib;
using Java.Lang;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using System.Runtime;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Adapters;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Views;
using AndroidX.Legacy.App;
using AndroidX.Legacy.Content;
using AndroidX.Core.App;
using static BRIRENEX.Mobile.Core.ViewModels.TaskDetailViewModel;
using AndroidX.SwipeRefreshLayout.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// Task detail view
    /// </summary>
    public abstract class BaseTaskDetailView : BaseView<TaskDetailViewModel, Nav>
    { }
}
