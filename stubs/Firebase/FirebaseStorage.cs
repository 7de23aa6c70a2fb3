// Stand-in for Firebase Storage (namespace Firebase.Storage): a folder-backed replacement. A reference
// "gs://bucket/a/b" is the file Application.persistentDataPath/cloud/a/b; uploads write it, downloads copy
// it out (faulting with ErrorObjectNotFound when it is missing, as the service does). Tasks complete at once.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        private static readonly FirebaseStorage s_DefaultInstance = new FirebaseStorage();

        public static FirebaseStorage DefaultInstance { get { return s_DefaultInstance; } }

        public StorageReference GetReferenceFromUrl(string fullUrl)
        {
            return new StorageReference(new Uri(fullUrl).AbsolutePath.TrimStart('/'));
        }
    }

    public class StorageReference
    {
        private readonly string m_Path;

        internal StorageReference(string path)
        {
            m_Path = path;
        }

        // Read at each call, so a fresh persistentDataPath (tests) gets a fresh cloud.
        private string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "cloud", m_Path); }
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            try
            {
                string file = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, bytes);
                return Task.FromResult(new StorageMetadata(new Uri(Path.GetFullPath(file))));
            }
            catch (Exception e)
            {
                return Task.FromException<StorageMetadata>(e);
            }
        }

        public Task GetFileAsync(string destinationFilePath)
        {
            try
            {
                string file = FilePath;
                if (!File.Exists(file))
                    throw new StorageException(StorageException.ErrorObjectNotFound, "No cloud file at " + m_Path);
                File.Copy(file, destinationFilePath, true);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    public class StorageException : Exception
    {
        public const int ErrorObjectNotFound = -13010;

        internal StorageException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    public class StorageMetadata
    {
        internal StorageMetadata(Uri downloadUrl)
        {
            DownloadUrl = downloadUrl;
        }

        public Uri DownloadUrl { get; private set; }
    }
}
