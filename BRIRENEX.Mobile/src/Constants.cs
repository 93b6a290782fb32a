/*
 * Groups fixed names of local data files, HTTP header and token names, paging defaults for task
 * lists, and reminder and refresh intervals. Every member is const, so its value is copied into
 * the code that uses it at compile time, and a change needs every user rebuilt.
 */
namespace BRIRENEX.Mobile
{
    internal class Constants
    {
        public const string CredentialFileName = "user.credential.xml";
        public const string TaskRejectedFileName = "task.rejected.xml";
        public const string TaskAcceptedFileName = "task.accepted.xml";
        public const string EprocDataFileName = "eprocdata.xml";

        public const string TokenPrefix = "BrirenexAuthToken";
        public const string MobileConsumerParameter = "ConsumerId";
        public const string MobileConsumerId = "1";
        public const string Authorization = "Authorization";
        public const string CTEAuthorization = "X-L10X-TWSession";

        public const string PagerOrder = "ProjectName desc";
        public const string PagerAcceptedOrder = "AcceptedDate desc";
        public const int PagerTop = 26;
        public const int PagerSkip = 0;

        public const string CryptoSecretKey = "<CRYPTO_SECRET_KEY>";
        public const int RemindAfterDays = 7;
        public const int EprocRefreshThresholdHrs = 24;
    }
}
