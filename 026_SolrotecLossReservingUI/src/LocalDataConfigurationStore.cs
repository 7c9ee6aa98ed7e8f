/*
 * Persists one XML-serialized DataSetDescriptor per data source as a file in a DataConfig folder
 * under the configuration directory, and the constructor creates that folder. BuildFileName maps a
 * DataSourceRef to its file path, and Get, Set and HasConfig all go through it, so Get and
 * HasConfig find a descriptor saved by Set only for the same Owner and Name. Get never throws: a
 * missing file or any failure gives an empty descriptor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Solrotec.Data.Interfaces;
using System.Xml.Serialization;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// Implement Solrotec.Data.Interfaces.IDataConfigurationStore to save DataSetDescriptors into the ApplicationData subdirectory.
    /// </summary>
    class LocalDataConfigurationStore : IDataConfigurationStore
    {
        string dataFolder;
        /// <summary>
        /// One serializer is shared by all instances, because building an XmlSerializer for a type
        /// is costly.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(DataSetDescriptor));

        public LocalDataConfigurationStore()
        {
            dataFolder = Path.Combine(Utilities.ConfigurationDir, "DataConfig");
            if (!Directory.Exists(dataFolder)) Directory.CreateDirectory(dataFolder);
        }

        private string BuildFileName(DataSourceRef dataSourceRef)
        {
            string folderName = "";

            // The file name is Owner_Name when Owner has non-blank text, otherwise just Name, with
            // no extension; for example Owner "ops" and Name "Claims" give DataConfig\ops_Claims.
            if (!string.IsNullOrWhiteSpace(dataSourceRef.Owner))
                folderName = dataSourceRef.Owner + "_" + dataSourceRef.Name;
            else
                folderName = dataSourceRef.Name;

            return Path.Combine(dataFolder, folderName);
        }

        public DataSetDescriptor Get(DataSourceRef dataSourceName)
        {
            try
            {
                var configFile = BuildFileName(dataSourceName);
                if (configFile != null && File.Exists(configFile))
                {
                    using (StringReader sr = new StringReader(File.ReadAllText(configFile, Encoding.UTF8)))
                    {
                        var dsDef = (DataSetDescriptor)serializer.Deserialize(sr);

                        if (dsDef.PartitionSets != null)
                        {
                            // if partitionset Id is not present, assign GUID
                            foreach (var item in dsDef.PartitionSets.Where(ps => string.IsNullOrWhiteSpace(ps.Id)))
                            {
                                // Blank Ids get fresh GUIDs on every load, so they differ from
                                // load to load; they reach disk only if the descriptor is later
                                // passed to Set.
                                item.Id = Guid.NewGuid().ToString();
                            }
                        }

                        return dsDef;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null source, an unreadable file or bad XML all land here and are logged, and
                // the method then falls through to the empty result.
                ErrorHandler.Log("Cannot load data configuration: " + ex?.ToString(), "Get");
            }
            return new DataSetDescriptor();
        }

        public void Set(DataSourceRef dataSourceName, DataSetDescriptor config)
        {
            if (dataSourceName == null) return;

            var configFile = BuildFileName(dataSourceName);

            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // out until the writer is disposed.
            using (FileStream fs = new FileStream(configFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
            {
                serializer.Serialize(sw, config);
            }
        }


        public bool HasConfig(DataSourceRef dataSourceName)
        {
            if (dataSourceName == null) return false;

            var configFile = BuildFileName(dataSourceName);

            return File.Exists(configFile);
        }
    }
}
