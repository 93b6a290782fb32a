/*
 * Reports through callbacks whether the active network is connected: SuccessAction receives true
 * or false, and any exception thrown while querying ConnectivityManager goes to ErrorAction
 * instead.
 */
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Helpers;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.App;

namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public class NetworkHandler
    {
        public async Task CheckNetwork(Action<bool> SuccessAction, Action<Exception> ErrorAction)
        {
            try
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                var networkInfo = connectivityManager.ActiveNetworkInfo;

                if (networkInfo != null && networkInfo.IsConnected)
                {
                    SuccessAction(true);
                }
                else
                {
                    SuccessAction(false);
                }
            }
            catch (Exception ex)
            {
                ErrorAction(ex);

            }
            // A zero delay completes at once, so all the work above runs synchronously before the
            // caller's await resumes.
            await Task.Delay(0);
        }
    }
}
