/*
 * Texts for the financial-details screen. Each *PopUp string explains one figure, and the
 * *PopUpTitle with the same stem is that figure's heading: OwedPopUp goes with "Unpaid". Every
 * member is const.
 */
namespace BRIRENEX.Mobile
{
    public class EprocLabels
    {
        /// <summary>
        /// The five popup texts come first and their titles follow in the same order, from Owed to
        /// LastYear.
        /// </summary>
        public const string OwedPopUp = "The total amount of all invoices that have been approved but not yet paid to the translator";
        public const string MonthToDatePopUp = "The total amount of all invoices paid to the user in the current month";
        public const string LastMonthPopUp = "The total amount of all invoices paid to the user in the previous month";
        public const string YearToDatePopUp = "The total amount of all invoices paid to the user in the current year";
        public const string LastYearPopUp = "The total amount of all invoices paid to the user in the previous year";
        public const string MyAccountDisclaimer = "* Financial information is updated once per day.";
        public const string OwedPopUpTitle = "Unpaid";
        public const string MonthToDatePopUpTitle = "Month to Date";
        public const string LastMonthPopUpTitle = "Paid Last Month";
        public const string YearToDatePopUpTitle = "Year to Date";
        public const string LastYearPopUpTitle = "Paid Last Year";
        public const string FinancialDetails = "Financial Details";
    }
}
