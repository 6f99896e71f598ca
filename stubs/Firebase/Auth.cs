// Stands in for Firebase.Auth (FirebaseAuth, FirebaseUser, Credential, FacebookAuthProvider): a plain sign-in
// stand-in. Anonymous sign-in gives a fresh anonymous user; a Facebook credential gives a non-anonymous user keyed
// by the Facebook stand-in account that holds the token. The signed-in user belongs to the current
// Application.persistentDataPath (the device's app data).
using System;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;

namespace Firebase.Auth
{
    public class Credential
    {
        internal readonly string facebookToken;

        internal Credential(string facebookToken)
        {
            this.facebookToken = facebookToken;
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential(accessToken);
        }
    }

    public class FirebaseUser
    {
        public bool IsAnonymous { get; }
        public string UserId { get; }

        internal FirebaseUser(bool isAnonymous, string userId)
        {
            IsAnonymous = isAnonymous;
            UserId = userId;
        }

        public Task ReloadAsync()
        {
            return Online.Run(() => this);
        }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        private FirebaseUser user;
        private string userPath;

        public FirebaseUser CurrentUser
        {
            get { return userPath == Application.persistentDataPath ? user : null; }
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return Online.Run(() => SignIn(new FirebaseUser(true, Guid.NewGuid().ToString("N"))));
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            return Online.Run(() =>
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                if (token == null || token.TokenString != credential.facebookToken)
                    throw new InvalidOperationException("The Facebook access token is not valid.");
                return SignIn(new FirebaseUser(false, "fb" + token.UserId));
            });
        }

        public void SignOut()
        {
            user = null;
        }

        private FirebaseUser SignIn(FirebaseUser signedIn)
        {
            user = signedIn;
            userPath = Application.persistentDataPath;
            return signedIn;
        }
    }
}
