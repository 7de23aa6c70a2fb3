/*
 * Asks the running Android activity, through raw JNI calls, for the absolute path of its internal
 * files directory or of its app-specific external files directory. Both methods follow the same
 * steps. They look up the ContextWrapper method, take the current activity from the Unity player
 * class, call the method to get a java.io.File, and read its getAbsolutePath. In the editor both
 * return an empty string. A null path is replaced by a fixed placeholder. Any exception is logged,
 * and the method then returns whatever path was set before it, empty if the failure came earlier.
 */
using System;
using UnityEngine;

namespace MeldeFen.Common.Utils
{
    public class AndroidPersistentDataPathUtils
    {
        public static string GetInternalDataPath()
        {
            if (Application.isEditor)
                return string.Empty;
            
            string path = string.Empty;
            try
            {
                var classContextWrapper = AndroidJNI.FindClass("android/content/ContextWrapper");
                // JNI signature of a method with no arguments that returns a java.io.File.
                var methodGetFilesDir = AndroidJNIHelper.GetMethodID(classContextWrapper, "getFilesDir", "()Ljava/io/File;");

                // The using blocks release the Java references to the player class and the
                // activity when the lookup ends.
                using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jobject = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // getFilesDir takes no arguments, hence the empty argument array.
                    IntPtr filesDir = AndroidJNI.CallObjectMethod(jobject.GetRawObject(), methodGetFilesDir, new jvalue[0]);

                    var classFile = AndroidJNI.FindClass("java/io/File");
                    var methodGetAbsolutePath = AndroidJNIHelper.GetMethodID(classFile, "getAbsolutePath", "()Ljava/lang/String;");
                    // If this call throws, path is still empty and that is what the catch path
                    // returns.
                    path = AndroidJNI.CallStringMethod(filesDir, methodGetAbsolutePath, new jvalue[0]);

                    if (path != null)
                        return path;
                        
                    Debug.Log("Using fallback path");    
                    path = "/data/data/*** YOUR PACKAGE NAME ***/files";
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
            return path;
        }
        
        public static string GetExternalDataPath()
        {
            if (Application.isEditor)
                return string.Empty;
            
            string path = string.Empty;
            try
            {
                var classContextWrapper = AndroidJNI.FindClass("android/content/ContextWrapper");
                // This signature takes one String type argument and returns a File.
                var methodGetFileDir = AndroidJNIHelper.GetMethodID(classContextWrapper, "getExternalFilesDir", "(Ljava/lang/String;)Ljava/io/File;");

                using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jobject = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // A single null argument asks Android's getExternalFilesDir for the root of
                    // the app's external files directory rather than a typed subfolder.
                    jvalue[] args = AndroidJNIHelper.CreateJNIArgArray(new object[] { null });
                    IntPtr filesDir = AndroidJNI.CallObjectMethod(jobject.GetRawObject(), methodGetFileDir, args);
                    
                    var classFile = AndroidJNI.FindClass("java/io/File");
                    var methodGetAbsolutePath = AndroidJNIHelper.GetMethodID(classFile, "getAbsolutePath", "()Ljava/lang/String;");
                    path = AndroidJNI.CallStringMethod(filesDir, methodGetAbsolutePath, new jvalue[0]);

                    if (path != null)
                        return path;
                        
                        
                    Debug.Log("Using fallback path");
                    // The fallback is the same placeholder that the internal lookup uses.
                    path = "/data/data/*** YOUR PACKAGE NAME ***/files";
                }
            }
            catch (System.Exception e)
            {
                // Logging the exception lets the method return normally; callers get an empty
                // string rather than an exception.
                Debug.Log(e.ToString());
            }
            return path;
        }
    }
}
