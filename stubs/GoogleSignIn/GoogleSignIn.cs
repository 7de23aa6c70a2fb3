// Stand-in for Google Sign-In for Unity (namespace Google). Sign-in is not rebuilt here: the player stays
// signed out; every SignIn task faults with a SignInException saying sign-in is not available here;
// SignOut and Disconnect do nothing.
using System;
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignIn
    {
        private static readonly GoogleSignIn s_DefaultInstance = new GoogleSignIn();

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance { get { return s_DefaultInstance; } }

        public Task<GoogleSignInUser> SignIn()
        {
            return Task.FromException<GoogleSignInUser>(
                new SignInException(GoogleSignInStatusCode.Error, "Google sign-in is not available here."));
        }

        public void SignOut()
        {
        }

        public void Disconnect()
        {
        }

        public class SignInException : Exception
        {
            public SignInException(GoogleSignInStatusCode status, string message) : base(message)
            {
                Status = status;
            }

            public GoogleSignInStatusCode Status { get; private set; }
        }
    }

    public enum GoogleSignInStatusCode
    {
        Error
    }

    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool UseGameSignIn;
    }

    public class GoogleSignInUser
    {
        public string DisplayName { get; private set; }
        public string IdToken { get; private set; }
    }
}
