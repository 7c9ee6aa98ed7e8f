/*
 * Prepares the user's documents area and keeps the recent projects and recent folders lists.
 * InitDocumentsFolder creates both collections, places read-only copies of the bundled sample
 * files in a demo folder, seeds the .apj samples as recent projects and the projects folder as a
 * recent folder, writes both lists on first run, and mirrors the API sample folder. The Read and
 * Write methods move the lists to and from text files in the settings folder, one "path,name" line
 * per entry. The Read methods need InitDocumentsFolder to have created the collections first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI
{
    class StorageHelper
    {
        protected static readonly string AppSettings                = @"Solrotec\Arius\Settings";
        /// <summary>
        /// The file names start with a backslash because they are appended to the settings folder
        /// by string concatenation, not by Path.Combine.
        /// </summary>
        protected static readonly string RecentProjectsFileName     = @"\RecentProjects.txt";
        protected static readonly string RecentFoldersFileName      = @"\RecentFolders.txt";
        protected static readonly string ProjectFolder              = @"Solrotec\Arius\Arius Projects";
        protected static readonly string DemoFolder                 = @"Solrotec\Arius\DemoFiles";
        protected static readonly string TargetApiDemoFolder         = @"Solrotec\Arius\API";
        protected static readonly string CollectionFolder           = @"Solrotec\Arius\Collection Set";
        protected static readonly string BinDemoFolder              = @"Demo";
        /// <summary>
        /// Only the five .apj entries are added to the recent projects; the .xlsx file is copied
        /// but not listed.
        /// </summary>
        protected static readonly string[] DemoFiles                = new string[] { "Arius_Sample.apj", "Arius_Stochastic_Sample.apj", "Sample_Paper.apj", "Arius_Sample_Canadian.apj", "Arius_GLM_Case_Studies.apj", "SampleIndustry_FactorLibrary.xlsx" };
        protected static readonly string SourceApiDemoFolder         = "API";

        public ObservableCollection<RecentFolderVM> RecentFolders { get; set; }
        public ObservableCollection<RecentProjectVM> RecentProjects { get; set; }

        public StorageHelper()
        {

        }

        public string IsolatedStorageSettingsFolder
        {
            // Resolves to a settings path under the per-user local application data folder; the
            // list files are read and written there with ordinary file APIs.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppSettings); }
        }

        public void SetupIsolatedStorage()
        {
            try
            {
                // Any failure here is swallowed, and the Write methods that follow then fail and
                // swallow their own errors too.
                if (!Directory.Exists(IsolatedStorageSettingsFolder))
                {
                    Directory.CreateDirectory(IsolatedStorageSettingsFolder);
                }
            }
            catch (Exception)
            {
            }
        }


        public void ReadRecentProjects()
        {
            try
            {
                using (StreamReader sr = new StreamReader(IsolatedStorageSettingsFolder + RecentProjectsFileName))
                {
                    while (!sr.EndOfStream)
                    {
                        // Each line is split at every comma and only the first two parts are used,
                        // so "C:\Work,Claims.apj" gives path C:\Work and name Claims.apj. Any
                        // exception, from a missing file to a line with no comma or a null
                        // RecentProjects, ends reading silently and keeps the entries already
                        // added.
                        var fileInfo = sr.ReadLine().Split(',');
                        var project = new RecentProjectVM()
                        {
                            ProjectPath = fileInfo[0],
                            ProjectName = fileInfo[1]
                        };
                        RecentProjects.Add(project);
                    }

                }
            }
            catch
            {/* Never created before, no need to do anything */}
        }

        public void WriteRecentProjects()
        {
            try
            {
                string recentProjectsPath = IsolatedStorageSettingsFolder + RecentProjectsFileName;
                // The old file is removed first and the whole list is rewritten in collection
                // order; File.Delete does not throw when the file is absent.
                File.Delete(recentProjectsPath);
                using (StreamWriter sw = new StreamWriter(recentProjectsPath))
                {
                    foreach (var p in RecentProjects)
                    {
                        sw.WriteLine("{0},{1}", p.ProjectPath, p.ProjectName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        public void ReadRecentFolders()
        {
            try
            {
                using (StreamReader sr = new StreamReader(IsolatedStorageSettingsFolder + RecentFoldersFileName))
                {
                    while (!sr.EndOfStream)
                    {
                        // Uses the same format and failure handling as ReadRecentProjects.
                        var fileInfo = sr.ReadLine().Split(',');
                        var folder = new RecentFolderVM()
                        {
                            FolderPath = fileInfo[0],
                            FolderName = fileInfo[1]
                        };
                        RecentFolders.Add(folder);
                    }
                }
            }
            catch { /* Never created before, no need to do anything */}
        }

        public void WriteRecentFolders()
        {
            try
            {
                string recentFoldersPath = IsolatedStorageSettingsFolder + RecentFoldersFileName;
                File.Delete(recentFoldersPath);
                using (StreamWriter sw = new StreamWriter(recentFoldersPath))
                {
                    foreach (var f in RecentFolders)
                    {
                        sw.WriteLine("{0},{1}", f.FolderPath, f.FolderName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string CopyAndProtect(string fileName, string sourceFolder, string targetFolder)
        {
            string path = Path.Combine(targetFolder, fileName);
            if (File.Exists(path))
            {
                //If the file exists then we need to remove read-only and hidden attributes in order to overwrite the file.
                File.SetAttributes(path, FileAttributes.Normal);
            }
            //Always overwrite the copy
            File.Copy(Path.Combine(sourceFolder, fileName), path, true);
            // The fresh copy is marked read-only, which is why the next run must clear its
            // attributes first: File.Copy with overwrite fails on a read-only target.
            File.SetAttributes(path, FileAttributes.ReadOnly);
            return path;
        }

        /// <summary>
        /// Initializes the Location to store User Documents for the Arius.Document.OpenSave
        /// </summary>
        public void InitDocumentsFolder()
        {
            try
            {
                // Both collections are replaced on each call, which drops any entries read or
                // added earlier.
                RecentProjects = new ObservableCollection<RecentProjectVM>();
                RecentFolders = new ObservableCollection<RecentFolderVM>();
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string runDir = Utilities.GetRunDirectory(true);
                string demoFolder = Path.Combine(runDir, BinDemoFolder);
                string demoPath = Path.Combine(documents, DemoFolder);
                string sourceApiDemoPath = Path.Combine(runDir, SourceApiDemoFolder);
                string targetApiDemoPath = Path.Combine(documents, TargetApiDemoFolder);
                // Creates the whole nested demo path if needed, and does nothing when the folder
                // already exists.
                Directory.CreateDirectory(demoPath);

                foreach (string demoFile in DemoFiles)
                {
                    CopyAndProtect(demoFile, demoFolder, demoPath);
                    if (Path.GetExtension(demoFile) == ".apj")
                    {
                        RecentProjects.Add(new RecentProjectVM()
                        {
                            ProjectPath = demoPath,
                            ProjectName = demoFile
                        });
                    }
                }


                // Collections Folder
                string collectionsFolder = Path.Combine(documents, CollectionFolder);
                Directory.CreateDirectory(collectionsFolder);
                // The default collection file comes from the ConfigurationData folder under the
                // run directory and is protected the same way as the samples.
                CopyAndProtect("System Defaults.aclv", Path.Combine(runDir, "ConfigurationData"), collectionsFolder);


                string projectFolder = Path.Combine(documents, ProjectFolder);
                Directory.CreateDirectory(projectFolder);
                // FolderName is the last segment of ProjectFolder, the same name the projects
                // folder has on disk.
                RecentFolders.Add(new RecentFolderVM
                {
                    FolderPath = projectFolder,
                    FolderName = Path.GetFileName(ProjectFolder)
                });

                // The lists are written only when no recent projects file exists yet; otherwise
                // the seeded entries stay only in memory. The settings folder is created first
                // because the writers need it to exist.
                if (!File.Exists(IsolatedStorageSettingsFolder + RecentProjectsFileName))
                {
                    SetupIsolatedStorage();
                    WriteRecentProjects();
                    WriteRecentFolders();
                }

                // Copy the target api demo file to the API folder
                DirectoryCopy(sourceApiDemoPath, targetApiDemoPath, true);
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining steps and is reported by its message only; for
                // example, a missing sample file leaves the collections folder uncreated.
                ErrorHandler.Report(ex.Message);
            }
        }


        /// <summary>
        /// Copies a directory tree, merging into any existing destination; a missing source
        /// directory ends in an exception, which InitDocumentsFolder catches and reports.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Check if the source directory exists
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);

            // Create the destination directory if it doesn't exist
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the source directory and copy to the destination directory
            foreach (FileInfo file in dir.GetFiles())
            {
                //Determine if the file to be copied already exists in the destination directory
                string targetFilePath = Path.Combine(destDirName, file.Name);
                DateTime targetFilePathLastChanged = file.LastWriteTime;

                //Copy the file only if it doesn't exist OR the file being copied has a newer LastWriteTime
                if (!File.Exists(targetFilePath) || (targetFilePathLastChanged > File.GetLastWriteTime(targetFilePath)))
                {
                    file.CopyTo(targetFilePath, true);
                }
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The recursion passes copySubDirs on, so a true value copies the whole tree.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
