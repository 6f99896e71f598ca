// Stands in for the Facebook SDK (Facebook.Unity: FB, ILoginResult, AccessToken, FacebookDelegate): a plain
// sign-in stand-in. A login gives one fixed stand-in account a fresh access token, unless FB.cancelLogin is set,
// in which case the login is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }
        public IEnumerable<string> Permissions { get; }
        public string TokenString { get; }

        internal AccessToken(string userId, IEnumerable<string> permissions, string tokenString)
        {
            UserId = userId;
            Permissions = permissions;
            TokenString = tokenString;
        }
    }

    public static class FB
    {
        /// <summary>The stand-in account's Facebook user id.</summary>
        public const string AccountId = "100000000000001";

        /// <summary>Host setting (tests): the next logins are cancelled by the "user".</summary>
        public static bool cancelLogin;

        private class LoginResult : ILoginResult
        {
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (!cancelLogin)
                AccessToken.CurrentAccessToken = new AccessToken(AccountId, new List<string>(permissions), "EAAB" + Guid.NewGuid().ToString("N"));
            Debug.Log(cancelLogin ? "[facebook] login cancelled" : "[facebook] logged in as " + AccountId);
            callback(new LoginResult());
        }
    }
}
