/*
 * Keeps a player's local save in step with a per-user copy in Firebase Storage. Sync first makes
 * sure a Firebase user exists, signing in anonymously or through the SigninSampleScript on the
 * same GameObject. SyncWithUser then downloads the stored save into a tmp folder under the
 * persistent data path and compares its Version with the local save from StateHolder. The newer
 * side wins: Upload pushes a newer local save, and a newer stored save replaces the local one.
 * Each continuation is scheduled on the synchronization context captured when it is attached, and
 * Log mirrors messages to the console and the sign-in script's status text.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using State;
using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Storage;
using Google;
using UnityEngine.UI;

namespace SignInSample {
    public class StorageSampleScript : MonoBehaviour {
        public StorageSampleScript() {
        }

        /// <summary>
        /// Needs a SigninSampleScript on the same GameObject; without one GetComponent returns null
        /// and AddStatusText throws.
        /// </summary>
        public void Log(string text) {
            UnityEngine.Debug.Log(text);
            var signin = GetComponent<SigninSampleScript>();
            signin.AddStatusText(text);
        }

        public void Download() {
            // A faulted or cancelled download gets no message here. With no signed-in user,
            // GetFileAsync throws before any task exists, so that exception reaches the caller of
            // Download.
            GetFileAsync().ContinueWith(task => {
                if (!task.IsFaulted && !task.IsCanceled) {
                    UnityEngine.Debug.Log("File downloaded.");
                    Log("File downloaded.");
                    // The relative path mirrors the tmp/save.json that GetFileAsync writes under
                    // the persistent data path.
                    JsonSave downloaded = FileUtils_Evdero.LoadAndDeserialize<JsonSave>("tmp/save.json");
                    Log("Content: " + downloaded.currentM3Puzzle);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private Task GetFileAsync() {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            if (auth.CurrentUser == null) {
                Log("CurrentUser is null");
                throw new System.ArgumentException("CurrentUser is null");
            }


            string localFilePath = FileUtils_Evdero.GetPersistentDataPath() + "/tmp/" + "save.json";
            string localDir = FileUtils_Evdero.GetPersistentDataPath() + "/tmp";
            // The storage client writes straight to localFilePath, so its folder must exist first.
            if (!Directory.Exists(localDir)) {
                UnityEngine.Debug.Log("creating directory: " + localDir);
                Directory.CreateDirectory(localDir);
            }

            var userId = auth.CurrentUser.UserId;
            FirebaseStorage storage = FirebaseStorage.DefaultInstance;
            // Each user's save is one object named by their UserId under the saves prefix. Upload
            // writes to the same reference.
            var reference = storage
                .GetReferenceFromUrl("gs://storage-bucket.example/saves/" + userId);
            Log("Try GetFileAsync");
            return reference.GetFileAsync(localFilePath);
        }

        /// <summary>
        /// A parameterless entry point to Sync, with no callback.
        /// </summary>
        public void JustSync() {
            Log("JustSync");
            Sync();
        }

        public void Sync(System.Action callback=null) {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            if (auth.CurrentUser != null) {
                SyncWithUser(callback);
            }
            else {
                // With no user yet, an anonymous account is tried first. Its continuation runs on
                // the captured context, so SyncWithUser also starts there.
                auth.SignInAnonymouslyAsync().ContinueWith(task => {
                    if (!task.IsFaulted && !task.IsCanceled) {
                        SyncWithUser(callback);
                        return;
                    }

                    UnityEngine.Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);

                    // If the anonymous sign-in fails, the interactive sign-in is chained with its
                    // FirebaseAuth step. SyncWithUser then runs once that step ends, whatever its
                    // outcome.
                    var signin = GetComponent<SigninSampleScript>();
                    signin.OnSignIn().ContinueWith(signInTask => {
                        return signin.FirebaseAuth(signInTask).ContinueWith(authTask => { SyncWithUser(callback); }, TaskScheduler.FromCurrentSynchronizationContext());
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                    return;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }


        private void SyncWithUser(System.Action callback) {
            GetFileAsync().ContinueWith(task => {
                if (!task.IsFaulted && !task.IsCanceled) {
                    UnityEngine.Debug.Log("File downloaded.");
                    Log("File downloaded.");
                    //read file:
                    JsonSave cloudSave = FileUtils_Evdero.LoadAndDeserialize<JsonSave>("tmp/save.json");
                    Log("Content: " +cloudSave.currentM3Puzzle);
                    //compare with our file
                    JsonSave ourSave= StateHolder.LoadGame();
                    // The higher Version wins. Example: local 7 and stored 5 uploads the local
                    // save, while local 5 and stored 7 hands the stored save to StateHolder. Equal
                    // versions change nothing.
                    if (ourSave.Version > cloudSave.Version) {
                        Log("Our version is better -> upload");
                        Upload();
                    } else if (ourSave.Version < cloudSave.Version) {
                        Log("Our version is worse (our/their): "+ourSave.Version+"/"+cloudSave.Version);
                        StateHolder.Instance.ReplaceSave(cloudSave);
                        Log("Save replaced.");
                        
                    } else {
                        Log("Versions are the same: do nothing");
                    }
                    
                    // The callback runs after a successful download, and after the upload below
                    // for a user with no stored save yet.
                    callback?.Invoke();
                } else if (task.Exception?.InnerException is StorageException notFound
                           && notFound.ErrorCode == StorageException.ErrorObjectNotFound) {
                    // Only a missing object uploads; any other fault or a cancellation leaves the
                    // stored save as it is.
                    Log("No file on server -> upload ");
                    Upload();
                    callback?.Invoke();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Serializes the current local save and stores it as the user's object, replacing any
        /// earlier one.
        /// </summary>
        public void Upload() {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            // Unlike Sync, this does not sign in. It throws synchronously when no user exists.
            if (auth.CurrentUser == null) {
                throw new System.ArgumentException("CurrentUser is null");
            }

            var userId = auth.CurrentUser.UserId;

            FirebaseStorage storage = FirebaseStorage.DefaultInstance;
            var reference = storage
                .GetReferenceFromUrl("gs://storage-bucket.example/saves/" + userId);

            JsonSave localSave = StateHolder.LoadGame();
            
            var serializeContent = FileUtils_Evdero.Serialize(localSave);
            Log("FileExists: " + (localSave != null));

            // UTF-8, the encoding the download is read back with.
            byte[] saveFileAsByteArr = System.Text.Encoding.UTF8.GetBytes(serializeContent);
            Log("Start uploading... " + userId);
            // The result is only logged, so callers are not told when the upload finishes or
            // fails.
            reference.PutBytesAsync(saveFileAsByteArr).ContinueWith(task => {
                if (task.IsFaulted || task.IsCanceled) {
                    UnityEngine.Debug.Log(task.Exception);
                }
                else {
                    var metaData = task.Result;
                    // DownloadUrl comes from the metadata Storage returns for the stored object.
                    string downloadUrl = metaData.DownloadUrl.ToString();
                    UnityEngine.Debug.Log("Finished uploading...");
                    UnityEngine.Debug.Log("download url = " + downloadUrl);
                    Log("Finished uploading: " + downloadUrl);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
