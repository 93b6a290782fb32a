/*
 * User-facing texts for checking and deleting availability entries. They are public static fields
 * rather than constants, so code can reassign them at run time. UpdateSpecialCondition holds the
 * string "-1" among them.
 */
namespace BRIRENEX.Mobile
{
    public class AvailabilityErrorMsgs
    {
        public static string MandatoryTitleErrorMsg = "Title is required";
        public static string StartDateErrorMsg = "Start Date has already passed";
        public static string EndDateErrorMsg = "End Date cannot be before Start Date";
        public static string StartDateYearErrorMsg = "Start Date cannot be more than 1 year away";
        public static string EndDateYearErrorMsg = "End Date cannot be more than 1 year away";
        public static string DeleteEventConfirmation = "Are you sure want to delete this event?";
        public static string EndDatePassedErrorMsg = "End Date has already passed";
        public static string UpdateSpecialCondition = "-1";
        public static string TitleLengthErrorMsg = "Title must be less than 500 characters";
    }
}
