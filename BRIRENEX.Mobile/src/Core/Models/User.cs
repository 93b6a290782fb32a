/*
 * Basic user record with an id, email, account GUID and push-notification flag, plus a Json.NET
 * schema parsed from a fixed JSON string.
 */
using Newtonsoft.Json.Schema;

namespace BRIRENEX.Mobile.Core.Models
{
    public class User
    {
        public int UserId { get; set; }
        public string Email { get; set; }
        public string AccountGuid { get; set; }
        public bool MobilePushNotification { get; set; }

        public static JsonSchema ToJsonSchema()
        {
            return JsonSchema.Parse("{'UserId':'string','Email':'string','AccountGuid':'string', MobilePushNotification:'bool'}");
        }
    }
}
