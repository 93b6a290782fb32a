/*
 * Extends the user record with login details, a token, push registration data, device info and
 * app-rating state. The token is percent-decoded when assigned. The subscriber id is recomputed on
 * every read, from the account GUID if present, otherwise from username and tenant. The copy
 * constructor and ToList hand these values to callers, and ToJsonSchema gives a Json.NET schema of
 * the main string fields.
 */
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;

namespace BRIRENEX.Mobile.Core.Models
{
    /// <summary>
    /// RemindMeLater and Never get the implicit values 2 and 3.
    /// </summary>
    public enum AppRateStausEnum
    {
        NotRated = 0,
        RateNow = 1,
        RemindMeLater,
        Never
    }

    public class UserCredential : User
    {
        public UserCredential()
        {
        }

        /// <summary>
        /// Copies every field, so the copy has the same SubscriberId. The token is copied as
        /// stored, without unescaping it again.
        /// </summary>
        public UserCredential(UserCredential userCredential)
        {
            UserId = userCredential.UserId;
            Email = userCredential.Email;
            AccountGuid = userCredential.AccountGuid;
            MobilePushNotification = userCredential.MobilePushNotification;
            IsVDBAccess = userCredential.IsVDBAccess;
            IsVDBAccessRequestComplete = userCredential.IsVDBAccessRequestComplete;
            LanguageCode = userCredential.LanguageCode;
            Username = userCredential.Username;
            Password = userCredential.Password;
            Tenant = userCredential.Tenant;
            _token = userCredential._token;
            PushIdentifier = userCredential.PushIdentifier;
            PlatformType = userCredential.PlatformType;
            DeviceType = userCredential.DeviceType;
            AppRateStatus = userCredential.AppRateStatus;
            AppRateRemindDate = userCredential.AppRateRemindDate;
            IsSavePassword = userCredential.IsSavePassword;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string Tenant { get; set; }
        private string _token;
        public string Token {
            get => _token;
            set {
                // Assigning null is ignored and keeps the prior token; otherwise percent-escapes
                // are decoded, so "a%2Bb" is stored as "a+b".
                if(value != null)
                {
                    _token = Uri.UnescapeDataString(value);
                }
            }

        }
        
        public string SubscriberId
        {
            get
            {
                if(string.IsNullOrEmpty(AccountGuid))
                {
                    if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Tenant))
                    {
                        return "";
                    }
                    return string.Format("user:{0}@brirenex.{1}.com", Username.Replace('\\', '.'), Tenant).ToLower();
                }
                else
                {
                    return AccountGuid;
                }

            }
            // The setter discards its value, so deserializing or assigning SubscriberId has no
            // effect; it is always derived from the getter.
            set
            {
                
            }
        }
        public string PushIdentifier { get; set; }
        public string PlatformType { get; set; }
        public string DeviceType { get; set; }
        public AppRateStausEnum AppRateStatus { get; set; }
        public bool IsSavePassword { get; set; }
        public DateTime AppRateRemindDate { get; set; }
        /// <summary>
        /// Hides the inherited property of the same name, so code holding a User reference reads
        /// the base value, not this one.
        /// </summary>
        public bool MobilePushNotification { get; set; }
        public bool IsVDBAccess { get; set; }
        public bool IsVDBAccessRequestComplete { get; set; }
        public string LanguageCode { get; set; }

        /// <summary>
        /// Fixed order of seven entries; Token is the decoded value and SubscriberId is computed at
        /// the time of the call.
        /// </summary>
        public List<string> ToList()
        {
            return new List<string>
            {
                Username, Password, Tenant, Token, SubscriberId, PushIdentifier, PlatformType
            };
        }

        /// <summary>
        /// Hides User.ToJsonSchema through the "new" modifier, so which schema is returned depends
        /// on the static type named at the call.
        /// </summary>
        public new static JsonSchema ToJsonSchema()
        {
            return JsonSchema.Parse("{'UserId':'string','Email':'string','AccountGuid':'string', 'Username':'string', 'Password':'string', 'Tenant': 'string', 'Token':'string', 'SubscriberId': 'string', 'PushIdentifier':'string', 'PlatformType':'string' }");
        }
    }
}
