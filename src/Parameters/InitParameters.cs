/*
 * Supplies the application's initialization parameters as a string dictionary both in and out of
 * the browser. Install copies the host's parameters into a site-scoped isolated storage file.
 * GetCurrent returns the host's parameters in the browser, or reads that file back out of browser,
 * caching the result in a lock-guarded static field.
 */
namespace Zalnenor.Mpc.Parameters
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO.IsolatedStorage;
    using System.Runtime.Serialization;
    using System.Windows;

    public static class InitParameters
    {
        /// <summary>
        /// Stays null until a load succeeds, so null means not loaded yet or the last load failed.
        /// </summary>
        private static IDictionary<string, string> _initParams = null;

        private static object _lock = new object();

        public static IDictionary<string, string> GetCurrent()
        {
            // The null check and load happen as one step, so concurrent first calls load only
            // once.
            lock (_lock)
            {
                if (_initParams == null)
                {
                    if (Application.Current.IsRunningOutOfBrowser)
                    {
                        Debug.WriteLine("Running out of browser, loading initParams from isolated storage");

                        // On IsolatedStorageException the cache stays null: this call returns null
                        // and the next call tries again.
                        try
                        {
                            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForSite())
                            {
                                // Open does not create the file; its contents come from an earlier
                                // Install.
                                using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream("initParams.txt", System.IO.FileMode.Open, isf))
                                {
                                    // Same serializer type and file name as Install, so the stored
                                    // format matches.
                                    DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, string>));
                                    _initParams = (Dictionary<string, string>)serializer.ReadObject(fs);

                                    foreach (KeyValuePair<string, string> keyValuePair in _initParams)
                                    {
                                        Debug.WriteLine("{0} - {1}", keyValuePair.Key, keyValuePair.Value);
                                    }
                                }
                            }
                        }
                        catch (IsolatedStorageException)
                        {
                        }
                    }
                    else
                    {
                        // In the browser the host's dictionary is cached as is, without being
                        // written to storage.
                        _initParams = Application.Current.Host.InitParams;
                    }
                }
            }

            return _initParams;
        }

        /// <summary>
        /// Saves the host's current parameters with FileMode.Create, replacing any earlier copy,
        /// for a later out-of-browser GetCurrent; the cache is left untouched.
        /// </summary>
        public static void Install()
        {
            Debug.WriteLine("Running in of browser, storing initParams in isolated storage");

            // Storage failures are caught without rethrowing, so the caller is not told Install
            // failed.
            try
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForSite())
                {
                    using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream("initParams.txt", System.IO.FileMode.Create, isf))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, string>));
                        serializer.WriteObject(fs, Application.Current.Host.InitParams);

                        foreach (KeyValuePair<string, string> keyValuePair in Application.Current.Host.InitParams)
                        {
                            Debug.WriteLine("{0} - {1}", keyValuePair.Key, keyValuePair.Value);
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }
    }
}
