/*
 * Earnings models for display and storage. Eproc holds five per-currency lists plus a refresh
 * date, an availability flag and an email. EprocDataResult is the fetched shape, with one
 * EprocEarnings row per currency. AppHelper copies each row's five amounts into the matching Eproc
 * lists.
 */
using System;
using System.Collections.ObjectModel;

namespace BRIRENEX.Mobile.Models
{
    public class Currency
    {
        public string CurrencyName { get; set; }
        public double CurrencyValue { get; set; }
    }

    public class Eproc
    {
        public DateTime RefreshDate { get; set; }
        public bool IsEprocDataAvailable { get; set; }
        public string UserEmailId { get; set; }
        public ObservableCollection<Currency> UnpaidList { get; set; }
        public ObservableCollection<Currency> MonthToDateList { get; set; }
        public ObservableCollection<Currency> LastMonthList { get; set; }
        public ObservableCollection<Currency> YearToDateList { get; set; }
        public ObservableCollection<Currency> LastYearList { get; set; }

        /// <summary>
        /// No list has been assigned yet, so every check passes and all five lists start empty;
        /// callers such as FormatEprocDataForUI can Add without null checks.
        /// </summary>
        public Eproc()
        {
			if (UnpaidList == null)
			{
				UnpaidList = new ObservableCollection<Currency>();
			}
			if (MonthToDateList == null)
			{
                MonthToDateList = new ObservableCollection<Currency>();
			}
			if (LastMonthList == null)
			{
                LastMonthList = new ObservableCollection<Currency>();
			}
			if (YearToDateList == null)
			{
                YearToDateList = new ObservableCollection<Currency>();
			}
			if (LastYearList == null)
			{
                LastYearList = new ObservableCollection<Currency>();
			}
		}
    }

    /// <summary>
    /// Besides the earnings it carries UserID, Email, result and ErrorMsg, none of which
    /// FormatEprocDataForUI copies.
    /// </summary>
    public class EprocDataResult
    {
        public int UserID { get; set; }
        public string Email { get; set; }
        public DateTime RefreshDate { get; set; }
        public ObservableCollection<EprocEarnings> EarningList { get; set; }

        public string result { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class EprocEarnings
    {
        public string Currency { get; set; }
        public double Unpaid { get; set; }
        public double CurrentMonth { get; set; }
        public double PreviousMonth { get; set; }
        public double CurrentYear { get; set; }
        public double PreviousYear { get; set; }
    }
}
