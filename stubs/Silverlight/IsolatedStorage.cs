// Stand-in for the Silverlight runtime, which does not run here: site-scoped isolated storage.
using System;
using System.IO;
using System.Windows;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// One store per site, the host of Application.Current.Host.Source, kept in a folder of this
    /// machine.
    /// </summary>
    public sealed class IsolatedStorageFile : IDisposable
    {
        private IsolatedStorageFile(string folder)
        {
            Folder = folder;
        }

        internal string Folder { get; }

        public static IsolatedStorageFile GetUserStoreForSite()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Silverlight", "IsolatedStorage", Application.Current.Host.Source.Host);
            Directory.CreateDirectory(folder);
            return new IsolatedStorageFile(folder);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A file of a store. Opening a file that the store does not hold throws
    /// IsolatedStorageException, as the runtime does.
    /// </summary>
    public class IsolatedStorageFileStream : FileStream
    {
        public IsolatedStorageFileStream(string path, FileMode mode, IsolatedStorageFile isf)
            : base(GetFilePath(path, mode, isf), mode)
        {
        }

        private static string GetFilePath(string path, FileMode mode, IsolatedStorageFile isf)
        {
            var filePath = Path.Combine(isf.Folder, path);

            if ((mode == FileMode.Open || mode == FileMode.Truncate) && !File.Exists(filePath))
                throw new IsolatedStorageException("The store holds no file named " + path + ".");

            return filePath;
        }
    }

    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException(string message)
            : base(message)
        {
        }
    }
}
