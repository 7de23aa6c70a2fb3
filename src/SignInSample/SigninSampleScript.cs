/*
 * Unity behaviour that drives Google Sign-In, Firebase Auth and Play Games sign-in from UI calls
 * and reports progress in a text field. Awake builds the Google configuration that OnSignIn and
 * OnSignInSilently install before use. OnSignIn continues the sign-in task through
 * OnAuthenticationFinished, which yields the user, or null on failure or cancellation.
 * FirebaseAuth takes that resulting task and exchanges the user's id token for a Firebase sign-in.
 * AddStatusText keeps the latest five messages on screen.
 */
namespace SignInSample
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Google;
    using UnityEngine;
    using UnityEngine.UI;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using Firebase.Auth;

    public class SigninSampleScript : MonoBehaviour
    {
        public Text statusText;

        // Configuration holds our basic, non-access credential requests to make during SignIn
        private GoogleSignInConfiguration configuration;
        /// <summary>
        /// Id token of the last successful Google sign-in, set by OnAuthenticationFinished.
        /// </summary>
        private string googleToken;

        // Web client id used to request an id token during sign-in.
        private string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

        void Awake()
        {
            configuration = new GoogleSignInConfiguration
            {
                WebClientId = webClientId,
                RequestIdToken = true
            };
        }

        // Initiates the Google SignIn service.
        public Task<GoogleSignInUser> OnSignIn()
        {
            // Game sign-in is turned off and an id token is requested; FirebaseAuth needs that
            // token from the resulting user.
            GoogleSignIn.Configuration = configuration;
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;

            AddStatusText("Calling SignIn");

            // FromCurrentSynchronizationContext runs OnAuthenticationFinished on the calling
            // context, so it can update statusText. It throws if the caller has no synchronization
            // context.
            return GoogleSignIn.DefaultInstance.SignIn().ContinueWith<GoogleSignInUser>(
                    this.OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void OnSignOut()
        {
            AddStatusText("Calling SignOut");
            GoogleSignIn.DefaultInstance.SignOut();
        }

        public void OnFirebaseSignOut()
        {
            Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
            auth.SignOut();
        }

        public void OnDisconnect()
        {
            AddStatusText("Calling Disconnect 123");
            GoogleSignIn.DefaultInstance.Disconnect();
        }

        /// <summary>
        /// Hook to process the result of the sign-in attempt
        /// Can be called on success or failure
        /// </summary>
        /// <param name="task">Task.</param>
        internal GoogleSignInUser OnAuthenticationFinished(Task<GoogleSignInUser> task)
        {
            // Checks faulted, then cancelled, then success; only success returns a user, and the
            // other cases fall through to null.
            if (task.IsFaulted)
            {
                // Only the first inner exception is reported, cast to GoogleSignIn.SignInException
                // to read its Status.
                using (IEnumerator<Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
                        print(error.StackTrace);
                        AddStatusText("Got Error: " + error.Status + " " + error.Message);
                    }
                    else
                    {
                        AddStatusText("Got Unexpected Exception?!?" + task.Exception);
                    }
                }
            }
            else if (task.IsCanceled)
            {
                AddStatusText("Canceled");
            }
            else
            {
                AddStatusText("Welcome: " + task.Result.DisplayName + "!");

                googleToken = task.Result.IdToken;
                return task.Result;
            }
            return null;
        }

        /// <summary>
        /// Firebase authentication with the Google id token.
        /// </summary>
        /// <returns>The authentication.</returns>
        /// <param name="signInTask">Sign in task.</param>
        public Task<FirebaseUser> FirebaseAuth(Task<GoogleSignInUser> signInTask)
        {
            // Reading Result on a faulted task throws. A null user from OnAuthenticationFinished
            // (a failed or cancelled sign-in) gives a null Firebase user at once.
            if (signInTask.Result == null)
            {
                return Task.FromResult<FirebaseUser>(null);
            }
            string idToken = signInTask.Result.IdToken;
            Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
            // The credential is built from the Google id token alone, with a null access token.
            Credential credential =
                GoogleAuthProvider.GetCredential(idToken, null);
            return auth.SignInWithCredentialAsync(credential).ContinueWith<FirebaseUser>(task =>
            {
                // Cancellation and errors are logged and turned into a null user rather than
                // rethrown, so the returned task still completes normally.
                if (task.IsCanceled)
                {
                    Debug.LogError("SignInWithCredentialAsync was canceled.");
                    return null;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    return null;
                }

                FirebaseUser newUser = task.Result;
                Debug.LogFormat("User signed in successfully: {0} ({1})",
                    newUser.DisplayName, newUser.UserId);
                return newUser;
            });
        }

        // Configures the Google SignIn service for a silent sign-in.
        public void OnSignInSilently()
        {
            GoogleSignIn.Configuration = configuration;
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;

            AddStatusText("Calling SignIn Silently");
        }

        /// <summary>
        /// Signs in through Play Games with saved games enabled
        /// </summary>
        public void OnGamesSignIn()
        {
            // Play Games is configured with saved games and an id token, and that configuration is
            // installed before Activate.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
           .EnableSavedGames()
           .RequestIdToken()
           .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            // Only a failed authentication is reported, and it goes to the log rather than the
            // status text.
            PlayGamesPlatform.Instance.Authenticate((bool status) =>
            {
                if (!status)
                {
                    print("PlayGamesPlatform can't authenticate");
                }
            });
        }

        // Displays the last status messages in the status text.
        public void AddStatusText(string text)
        {
            // Without a status text field, messages are neither shown nor kept.
            if (statusText == null)
            {
                return;
            }
			
            // At most five messages are kept, and a sixth drops the oldest. Each is prefixed with
            // a newline, so messages A and B render as a newline, A, a newline, then B.
            if (messages.Count == 5)
            {
                messages.RemoveAt(0);
            }
			
            messages.Add(text);
            string txt = string.Empty;
            foreach (string s in messages)
            {
                txt += "\n" + s;
            }

            statusText.text = txt;
        }

        /// <summary>
        /// Shown messages, oldest first; only AddStatusText uses them.
        /// </summary>
        private List<string> messages = new List<string>();
    }
}
