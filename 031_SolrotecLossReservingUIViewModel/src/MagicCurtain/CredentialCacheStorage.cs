/*
 * Persists an account, password, server and site as an XML file under the user's local application
 * data folder, and is exported through MEF as the credential cache storage. The folder is created
 * on construction. Save and Load use the file only when ObjectManager.isFromAutomation is set.
 * Otherwise Save does nothing and Load deletes any existing file, so a stored cache survives only
 * while that flag stays set.
 */
using Belnevan.Client.Common.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel.MagicCurtain
{
    [Export(typeof(ICredentialCacheStorage))]
    public class CredentialCacheStorage : ICredentialCacheStorage
    {
        public CredentialCacheStorage()
        {
            SetupIsolatedStorage();
        }

        private void SetupIsolatedStorage()
        {
            if(!Directory.Exists(IsolatedStorageSettingsFolder))
            {
                Directory.CreateDirectory(IsolatedStorageSettingsFolder);
            }
        }

        /// <summary>
        /// Built from the local application data folder plus the fixed AppSettings subpath, and
        /// recomputed on every read.
        /// </summary>
        public string IsolatedStorageSettingsFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppSettings); }
        }

        public void Save(ICredentialCache cache)
        {
            if (ObjectManager.isFromAutomation)
            {
                CredentialCache c = new CredentialCache();
                c.Account = cache.Account;
                c.Password = cache.Password;
                c.Server = cache.Server;
                c.Site = cache.Site;

                // Values are first copied into a concrete CredentialCache, because XmlSerializer
                // cannot work from an interface type.
                XmlSerializer serializer = new XmlSerializer(c.GetType());

                // Opening the StreamWriter this way overwrites any existing file.
                using (StreamWriter writer = new StreamWriter(Path.Combine(IsolatedStorageSettingsFolder, StorageFile)))
                {
                    serializer.Serialize(writer, c);
                }
            }
        }

        public void Load(ICredentialCache cache)
        {
            string path = Path.Combine(IsolatedStorageSettingsFolder, StorageFile);

            if (ObjectManager.isFromAutomation)
            {
                // A missing file leaves cache unchanged.
                if (File.Exists(path))
                {
                    var serializer = new XmlSerializer(typeof(CredentialCache));
                    using (var reader = new StreamReader(path))
                    {
                        CredentialCache c = (CredentialCache)serializer.Deserialize(reader);
                        cache.Account = c.Account;
                        cache.Password = c.Password;
                        cache.Server = c.Server;
                        cache.Site = c.Site;
                    }
                }
            }
            else
            {
                // Outside automation, Load removes a stored file instead of reading it.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private static readonly string AppSettings = @"Solrotec\Arius\Settings";
        private static readonly string StorageFile = "CredentialCache.xml";
    }

    /// <summary>
    /// Plain settable implementation that gives the stored XML its shape; XmlSerializer uses its
    /// property names as element names.
    /// </summary>
    public class CredentialCache : ICredentialCache
    {
        public string Account { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public string Site { get; set; }
    }
}
