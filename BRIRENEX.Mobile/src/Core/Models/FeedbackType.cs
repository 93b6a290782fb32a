/*
 * Pairs a feedback category, stored as a long-backed enum with values 0 to 4, with a display name.
 */
namespace BRIRENEX.Mobile.Core.Models
{
    public enum FeedbackTypeEnum : long
    {
        General = 0,
        Problem = 1,
        Suggestion = 2,
        Compliment = 3,
        RateThisApp = 4
    }

    public class FeedbackType
    {
        public FeedbackTypeEnum FeedbackTypeId { get; set; }
        public string FeedbackTypeName { get; set; }
    }
}
