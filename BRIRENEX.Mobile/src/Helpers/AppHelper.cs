/*
 * Builds Eproc objects for display and for storage. FormatEprocDataForUI turns a fetched
 * EprocDataResult into an Eproc marked available. SaveCurrentTimeForDeniedUser writes an Eproc
 * marked unavailable, stamped with the current UTC time, through EprocDataSaver.
 */
using System;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Models;

namespace BRIRENEX.Mobile.Helpers
{
    static class AppHelper
    {
        /// <summary>
        /// The current time in UTC, read anew on every use.
        /// </summary>
        internal static DateTime CurrentUTCTime => DateTime.Now.ToUniversalTime();
        /// <summary>
        /// Requires a non-null credential; a null EarningList leaves all five lists empty, as
        /// created by the Eproc constructor.
        /// </summary>
        internal static Eproc FormatEprocDataForUI(EprocDataResult eprocDataFetched, Core.Models.UserCredential currentUserCredential)
        {
            Eproc eprocData = new Eproc();
			eprocData.IsEprocDataAvailable = true;
			eprocData.UserEmailId = currentUserCredential.Email;
			eprocData.RefreshDate = eprocDataFetched.RefreshDate;
			if (eprocDataFetched.EarningList != null)
			{
				// Each earning row adds one Currency to every list at the same position, e.g.
				// {USD, Unpaid 10, CurrentMonth 5} adds USD 10 to UnpaidList and USD 5 to
				// MonthToDateList.
				for (int i = 0; i < eprocDataFetched.EarningList.Count; i++)
				{
					eprocData.UnpaidList.Add(new Currency { CurrencyName = eprocDataFetched.EarningList[i].Currency, CurrencyValue = eprocDataFetched.EarningList[i].Unpaid });
					eprocData.MonthToDateList.Add(new Currency { CurrencyName = eprocDataFetched.EarningList[i].Currency, CurrencyValue = eprocDataFetched.EarningList[i].CurrentMonth });
					eprocData.LastMonthList.Add(new Currency { CurrencyName = eprocDataFetched.EarningList[i].Currency, CurrencyValue = eprocDataFetched.EarningList[i].PreviousMonth });
					eprocData.YearToDateList.Add(new Currency { CurrencyName = eprocDataFetched.EarningList[i].Currency, CurrencyValue = eprocDataFetched.EarningList[i].CurrentYear });
					eprocData.LastYearList.Add(new Currency { CurrencyName = eprocDataFetched.EarningList[i].Currency, CurrencyValue = eprocDataFetched.EarningList[i].PreviousYear });
				}
			}
            return eprocData;
        }

        internal static void SaveCurrentTimeForDeniedUser(EprocDataSaver eprocDataSaver, Core.Models.UserCredential currentUserCredential)
        {
            Eproc eprocData = new Eproc();
            eprocData.IsEprocDataAvailable = false;
            eprocData.RefreshDate = CurrentUTCTime;
            // Saved under the subscriber id with no email and empty lists; the file is written
            // before this call returns.
            eprocDataSaver.RequestAsyncSave(eprocData, currentUserCredential.SubscriberId);
        }
    }
}
