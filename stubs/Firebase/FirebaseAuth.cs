// Stand-in for Firebase Auth (namespace Firebase.Auth). Firebase sign-in is not rebuilt here: nobody is
// signed in unless a test sets StandInUserId, every sign-in task faults with "sign-in is not available
// here", signing out does nothing.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        private static readonly FirebaseAuth s_DefaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance { get { return s_DefaultInstance; } }

        // Stand-in only, and set only by tests' code: the id of a user signed in before the test (CurrentUser).
        // Null, nobody signed in, by default and on every Engine.Reset.
        public static string StandInUserId;

        static FirebaseAuth()
        {
            Engine.Resetting += () => StandInUserId = null;
        }

        public FirebaseUser CurrentUser { get { return StandInUserId == null ? null : new FirebaseUser(StandInUserId); } }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return Unavailable();
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            return Unavailable();
        }

        public void SignOut()
        {
        }

        private static Task<FirebaseUser> Unavailable()
        {
            return Task.FromException<FirebaseUser>(new InvalidOperationException("Firebase sign-in is not available here."));
        }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; private set; }
        public string DisplayName { get; private set; }
    }

    public class Credential
    {
        internal Credential()
        {
        }
    }

    public static class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential();
        }
    }
}
