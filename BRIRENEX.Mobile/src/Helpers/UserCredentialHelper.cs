/*
 * Keeps the current user's credential in one shared static property and strips a
 * backslash-separated prefix from user names.
 */
using System;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.DataSaver;

namespace BRIRENEX.Mobile.Helpers
{
    public static class UserCredentialHelper
    {
        public static UserCredential CurrentUserCredential { get; set; }

        internal static string GetUsername(this string username)
        {
            string[] userParts;
            string uname = "";
            userParts = username.Split('\\');
            // For "dom\alice" this returns "alice", and a name with no backslash comes back
            // unchanged. With several backslashes only the second part is kept, so "a\b\c" gives
            // "b".
            if (userParts.Length >= 2)
            {
                uname = userParts[1];
            }
            else
            {
                uname = username;
            }
            return uname;
        }
    }
}
