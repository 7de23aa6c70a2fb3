// Stand-in for Firebase Auth (namespace Firebase.Auth). Firebase sign-in is not rebuilt here: nobody is
// signed in, every sign-in task faults with "sign-in is not available here", signing out does nothing.
using System;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        private static readonly FirebaseAuth s_DefaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance { get { return s_DefaultInstance; } }

        public FirebaseUser CurrentUser { get { return null; } }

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
        private FirebaseUser()
        {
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
