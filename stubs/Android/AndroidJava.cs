// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, jvalue, AndroidJNI,
// AndroidJNIHelper). The bridge is not rebuilt here: there is no Java VM on this desktop, so every call
// throws, as it does off-device.
using System;

namespace UnityEngine
{
#pragma warning disable CS8981 // Unity's own lower-case name.
    /// <summary>
    /// Empty here, unlike Unity's jvalue, which holds one field for each JNI value type.
    /// </summary>
    public struct jvalue
    {
    }
#pragma warning restore CS8981

    public class AndroidJavaObject : IDisposable
    {
        internal static Exception NoJavaVM()
        {
            return new Exception("JNI: no Java VM here; Android Java calls only work on an Android device.");
        }

        protected AndroidJavaObject()
        {
        }

        public IntPtr GetRawObject()
        {
            throw NoJavaVM();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NoJavaVM();
        }

        /// <summary>
        /// Does nothing in this stub and, unlike the other calls, does not throw; in Unity it
        /// releases the Java object's reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw NoJavaVM();
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name)
        {
            throw AndroidJavaObject.NoJavaVM();
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw AndroidJavaObject.NoJavaVM();
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw AndroidJavaObject.NoJavaVM();
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            throw AndroidJavaObject.NoJavaVM();
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            throw AndroidJavaObject.NoJavaVM();
        }
    }
}
