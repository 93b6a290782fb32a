/*
 * Texts for a feedback screen. Each of four kinds (general, problem, suggestion, compliment) has a
 * header, a prompt and a text-box hint, and some add checkbox labels. Confirmation messages and
 * templates for composing the feedback email complete the set.
 */
namespace BRIRENEX.Mobile
{
    public class FeedbackLabels
    {
        public static string NoImageCaption = "No image selected";
        public const string GeneralHeader = "Do you have general feedback about the BRIRENEX Tasks app or your experience using it?";
        public const string GeneralWriteit = "Write it below.";
        public const string GeneralTextboxTxt = "Write your feedback here!";

        public static string FeedbackMailWithoutImageConfirmMsg = "You have not attached a screenshot. Are you sure you want to submit?";
        public static string FeedbackMailSentMsg = "Thank you for your feedback.";
        public static string FeedbackMailNotSentMsg = "Feedback could not be sent.";

        public const string ProblemHeader = "Have you encountered a problem in the BRIRENEX Tasks app that you want us to know about?";
        public const string ProblemWriteit = "Describe it below.";
        public const string ProblemTextboxTxt = "Describe your problem here";
        public const string ProblemChkSystemDataTxt = "Include system data to help us diagnose the issue?";
        public const string ProblemChkScreenshotTxt = "Include screenshot to illustrate the problem?";

        public const string SuggestionHeader = "Do you have a suggestion for a feature or improvement that would make your BRIRENEX Tasks experience better?";
        public const string SuggestionWriteit = "Tell us below.";
        public const string SuggestionTextboxTxt = "Tell us your suggestion here";
        public const string SuggestionChkScreenshotTxt = "Include screenshot to help illustrate the suggestion?";

        public const string ComplimentHeader = "Want to tell us something you like about the app?";
        public const string ComplimentWriteit = "Let us know below.";                       
        public const string ComplimentTextboxTxt = "Tell us what you think here";
        public const string ComplimentChkScreenshotTxt = "Include screenshot to help illustrate your comment?";

        public const string FeedbackToEmailId = "servicedesk@vendor.example";
        /// <summary>
        /// {0} is meant for the feedback type.
        /// </summary>
        public const string FeedbackEmailSubject = "BRIRENEX Mobile App feedback: {0}";       
        /// <summary>
        /// Placeholders in order are the type, the creator and the creation time, each on its own
        /// line after the first.
        /// </summary>
        public const string FeedbackEmailBody = "BRIRENEX Tasks in-app feedback \nType: {0} \nCreated by: {1} \nCreated: {2}";
        /// <summary>
        /// Starts with a blank line so it can be appended after the body. Placeholders in order are
        /// platform, app version and OS version.
        /// </summary>
        public const string FeedbackSystemDataBody = "\n\nSystem Data:\nPlatform : {0}\nApp version : {1}\nOS version : {2}";
        /// <summary>
        /// Also starts with a blank line, and {0} takes the user's description text.
        /// </summary>
        public const string FeedbackDescriptionBody = "\n\nDescription:\n{0}";

        public const string DescriptionValidation = "Please enter description";
    }
}
