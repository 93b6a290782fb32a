/*
 * Message texts for errors, confirmations and outcomes that are shown to the user or wrapped in
 * exceptions by the services. Strings containing {0} are templates for string.Format. Most members
 * are const, but the session, VDB and Eproc members are static fields and can be reassigned.
 */
namespace BRIRENEX.Mobile
{
    public class ErrorMessage
    {
        public const string SystemCredentialSaveFailed = "System Error: when try to save credential.";
        public const string SystemAcceptedTaskSaveFailed = "System Error: when try to save accepted task.";
        public const string SystemRejectedTaskSaveFailed = "System Error: when try to save rejected task.";
        public const string SystemTaskRetrieveFailed = "Network Error: when try to retrieve the tasks list.";
        public const string SystemTaskDisplayFailed = "Network Error: when try to display task.";
        public const string SystemTaskRejectedConflict = "Service Information: This task is not available for rejection(409)";
        public const string SystemTaskAcceptedConflict = "Service Information: This task has already been accepted by another user(409)";
        public const string SystemTaskRejectedFailed = "Network Error: when try to reject the task.";
        public const string SystemTaskAcceptedFailed = "Network Error: when try to accept the task.";
        /// <summary>
        /// This text has no {0}, so when EprocService passes it through string.Format with the
        /// exception message, the extra argument is ignored and the fixed text comes back.
        /// </summary>
        public const string SystemConnectionFailed = "Service Error: The connection to service failed";
        public const string SystemMessage = "Service Error: '{0}'.";
        public static string SessionExpiredMessage = "Session Expired: Please login again to continue.";
        public const string TranslationErrorMessage = "This task is not CTE-enabled, so it cannot be opened on a mobile device";
        public const string EmptyContactMessage = "No contact information is available for this job";
        /// <summary>
        /// The services format this with an HttpStatusCode, and string.Format writes the enum name.
        /// Example: NotFound gives "NotFound(401-404)" and Forbidden gives "Forbidden(401-404)".
        /// </summary>
        public const string ServerFailed = "{0}(401-404)";
        public const string AuthenticationInvalidToken = "Authentication Failed: Invalid Token!";
        /// <summary>
        /// AuthenticateService writes the same wording inline and fills {0} with the caught
        /// exception's message.
        /// </summary>
        public const string AuthenticationValidationFailed = "Authentication Failed: '{0}' when validating the Token";
        public const string AuthenticationInvalidCredential = "Authentication Failed: Invalid Username or Password!";
        public const string AuthenticationMessage = "Authentication Failed: Network unavailable when making Authentication";
        public const string ValidationCredentialMessage = "Validation: {0}";
        public const string PushNotificationRegistrationFailed = "Push Notification Failed: The service cannot register the push notification.";
        public const string PushNotificationMessage = "Push Notification Failed: {0}";
        /// <summary>
        /// AuthenticateService reports this when sign-in or the profile lookup returns 404.
        /// </summary>
        public const string NetworkConnectionFailed = "Network Error: Check your network connection";

        public static string VDBUserNotExistMessage = "You do not have the correct permissions to complete this action.";
        public static string VDBAccessDeniedMessage = "You do not have the correct permissions to complete this action.";
        public static string VDBInsertMessage = "Availability is added.";
        public static string VDBUpdateMessage = "Availability is updated.";
        public static string VDBDeleteMessage = "Availability is deleted.";

        public const string NoInstructionMessage = "No instructions are available for this job";
        public const string RejectConfirmMessage = "Do you want to reject this task?";
        public const string AbortTaskConfirmMessage = "Are you sure you want to abort the task?";
        public const string RejectedTaskClickError = "Task Details cannot be shown because you have rejected this task.";
        /// <summary>
        /// Used both when the push-setting calls throw and when the profile body is not a JSON
        /// object.
        /// </summary>
        public const string SettingsNetworkErrorMessage = "Unable to access setting.Please check your network connection";
        /// <summary>
        /// AuthenticateService and EprocService use this as the exception message for a 401, so
        /// callers can compare against it to tell an expired session apart.
        /// </summary>
        public const string ReauthenticateMessage = "Reauthenticate";
        public static string EprocDeniedMessage = "Eproc access denied";
        public static string EprocNoDataMessage = "No matching records";
    }
}
