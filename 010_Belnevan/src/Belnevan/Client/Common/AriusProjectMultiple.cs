/*
 * Reads and writes a project file that is stored as an Open Packaging Conventions package, keeping
 * one FileStream open for the life of the project. The static Import, Open and OpenOrCreate
 * factories each build an instance and call OpenStream. OpenStream falls back to a read-only
 * handle when the project is forced read-only, locked or denied, and its result sets IsReadOnly.
 * LoadStreams turns each package part into an in-memory stream provider, or the whole file into a
 * single provider when the file is not a package. Save and SaveAs build a fresh package in a
 * temporary file and copy it over the open handle, and a failed write leaves the project
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Belnevan.Client.Common
{
#pragma warning disable CS0618 // Type or member is obsolete
    /// <summary>
    /// Thrown by LoadStreams when the version stored in the package is higher than the format
    /// version this code writes; it keeps both numbers for the caller.
    /// </summary>
    public class ProjectFormatException : Exception
    {
        public int ExpectedVersion { get; }
        public int ActualVersion { get; }

        public ProjectFormatException(int expected, int actual) : base("This project was last saved with a more recent version of Arius.")
        {
            this.ExpectedVersion = expected;
            this.ActualVersion = actual;
        }
    }

    public class AriusProject : IAriusProject, IDisposable
    {
        public static readonly string AriusMimeType = "application/arius+xml";
        /// <summary>
        /// CheckIfShouldUpdateSalvageAndSubrogationSign returns true for any package version below
        /// this value.
        /// </summary>
        public static readonly int SalvationAndSubrogationSignScalarAdded = 7;
        /// <summary>
        /// Written into the Version property of every saved package, and the highest version
        /// LoadStreams accepts.
        /// </summary>
        public static readonly int ProjectFormatVersion = 15;

        /// <summary>
        /// The single open handle to the project file; the open paths and SaveAs replace it, and
        /// CloseCurrentStream sets it to null.
        /// </summary>
        private FileStream fs;
        private bool _isWritable;
        private readonly bool _forceReadonly;
        /// <summary>
        /// Starts at the current format, so a project whose streams were never loaded does not ask
        /// for the sign update; LoadStreams overwrites it with the version read from the file.
        /// </summary>
        private int _packageVersion = ProjectFormatVersion;

        private AriusProject(bool forceReadonly)
        {
            this._forceReadonly = forceReadonly;
        }

        public static IAriusProject Import(string name, bool forceReadonly)
        {
            var project = new AriusProject(forceReadonly);
            // Asking for FileAccess.Read makes OpenStream return false on every path, so an
            // imported project is never writable.
            project._isWritable = project.OpenStream(name, FileMode.Open, FileAccess.Read);
            return project;
        }

        public static IAriusProject Open(string name, bool forceReadonly)
        {
            var project = new AriusProject(forceReadonly);
            project._isWritable = project.OpenStream(name, FileMode.Open);
            return project;
        }

        public static IAriusProject OpenOrCreate(string name, bool forceReadonly) 
        {
            var project = new AriusProject(forceReadonly);
            project._isWritable = project.OpenStream(name, FileMode.OpenOrCreate);
            return project;
        }

        /// <summary>
        /// A missing version counts as 0, the oldest, so the sign update applies. A version that is
        /// not an integer becomes int.MaxValue, which LoadStreams then rejects as too new.
        /// </summary>
        private int GetPackageVersion(Package p)
        {
            try
            {
                return p.PackageProperties.Version == null ? 0 : int.Parse(p.PackageProperties.Version);
            }
            catch (FormatException)
            {
                // This occurs when the package has a version that doesn't look like an integer.
                return int.MaxValue;
            }
        }

        public IList<IStreamProvider<MemoryStream>> LoadStreams()
        {
            var streamProviders = new List<IStreamProvider<MemoryStream>>();

            try
            {
                // Reads the package through the existing handle; a file that is not a valid
                // package throws FileFormatException, which is handled below.
                using (var package = Package.Open(fs, FileMode.Open, FileAccess.Read))
                {
                    var actualVersion = GetPackageVersion(package);
                    if (actualVersion > AriusProject.ProjectFormatVersion)
                    {
                        throw new ProjectFormatException(ProjectFormatVersion, actualVersion);
                    }
                    // Recorded only after the version check passes, so a rejected file leaves the
                    // earlier value in place.
                    _packageVersion = actualVersion;
                    foreach (var packagePart in package.GetParts())
                    {
                        var stream = packagePart.GetStream();

                        // Each part is copied completely into memory, so the providers do not
                        // depend on the package once it is disposed.
                        var memStream = new MemoryStream((int)stream.Length);
                        stream.CopyTo(memStream);
                        memStream.Position = 0;

                        // The provider name is the part URI without folder or extension, so part
                        // "/Novus.xml" gives "Novus"; an empty content type falls back to
                        // text/xml.
                        streamProviders.Add(new StreamProviderImpl<MemoryStream>
                            (Path.GetFileNameWithoutExtension(packagePart.Uri.ToString()),
                            string.IsNullOrEmpty(packagePart.ContentType) ? "text/xml" : packagePart.ContentType,
                            memStream));
                    }
                }
            }
            catch (FileFormatException)
            {
                // in case we deal with the old xml file format 
                fs.Seek(0, SeekOrigin.Begin);
                // After the rewind, the whole raw file goes into a single provider named "Novus"
                // with type text/xml.
                var rawFile = new byte[fs.Length];
                fs.Read(rawFile, 0, rawFile.Length);

                streamProviders.Add(new StreamProviderImpl<MemoryStream>
                    (Path.GetFileNameWithoutExtension("Novus.xml"), "text/xml", new MemoryStream(rawFile)));
            }

            return streamProviders;
        }

        /// <summary>
        /// Writable means the last open or SaveAs produced a write handle and no save has failed
        /// since.
        /// </summary>
        public bool IsReadOnly => !_isWritable;

        public string FilePath { get; private set; }

        public void Save(IEnumerable<IStreamProvider<Stream>> streams)
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Cannot save changes because the file was opened in read-only mode.");
            }

            this.InternalSave(streams);
        }

        /// <summary>
        /// Check version to see if Salvage and subrogation items need to be updated .
        /// </summary>
        /// <returns>true if we should update the salvage and subrogation scalars</returns>
        public bool CheckIfShouldUpdateSalvageAndSubrogationSign()
        {
            // Example: a file saved as version 6 gives true, while version 7 or later gives false;
            // a file with no version reads as 0 and gives true.
            return _packageVersion < SalvationAndSubrogationSignScalarAdded;
        }

        private void InternalSave(IEnumerable<IStreamProvider<Stream>> streams)
        {
            try
            {
                // Asks the runtime to compact the large object heap during the next full
                // collection, then forces that collection before the package is built.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();

                // The complete package is built first in a temporary .apj file in the
                // configuration directory, so the project file is truncated only after the package
                // exists.
                using (var tempStream = CreateTempStream(Utilities.ConfigurationDir))
                {
                    SaveTempFile(streams, tempStream);

                    var tempName = tempStream.Name;

                    tempStream.Flush(true);
                    // SetLength(0) also moves the position of fs back to 0, so the copy below
                    // writes the temporary contents from the start of the project file.
                    fs.SetLength(0);

                    tempStream.Seek(0, SeekOrigin.Begin);
                    tempStream.CopyTo(fs);

                    fs.Flush(true);

                    // The temporary handle is closed before the file is deleted by name; the
                    // dispose at the end of the using block then has nothing more to do.
                    tempStream.Close();

                    File.Delete(tempName);
                }
            }
            catch
            {
                // Any failure, including one after fs was already truncated, marks the project
                // read-only so that later Save calls refuse; the original exception is rethrown.
                _isWritable = false;
                throw;
            }
        }

        /// <summary>
        /// Paths that start with two backslashes count as network paths. Otherwise the first drive
        /// whose root name begins the path, ignoring case, decides the type: "c:\data\x.apj"
        /// matches drive "C:\". No match gives Unknown.
        /// </summary>
        public static DriveType GetPathDriveType(string path)
        {
            if (path.StartsWith(@"\\"))
            {
                return DriveType.Network;
            }
            var drive = DriveInfo.GetDrives().Where(i => path.StartsWith(i.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (drive == null)
            {
                return DriveType.Unknown;
            }
            return drive.DriveType;
        }

        /// <summary>
        /// Renames the file to a random .tmp name in the same directory, then deletes it under that
        /// name.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            var dest = Path.Combine(directory, Path.GetRandomFileName() + ".tmp");

            // we can always move regardless of with force or not
            File.Move(filePath, dest);
            File.Delete(dest);
        }

        /// <summary>
        /// A missing file is left alone and an empty file is deleted. Any other file is moved to a
        /// backup name, or deleted if the move fails. A failure in any of these steps is wrapped in
        /// an ApplicationException.
        /// </summary>
        private void MoveToBak(string filePath)
        {
            try
            {
                FileInfo fi = new FileInfo(filePath);
                if (!fi.Exists)
                    return;
                if (fi.Length == 0L)
                {
                    fi.Delete();
                    return;
                }

                try
                {
                    var fileBak = AriusProject.GetBackupName(filePath);
                    File.Move(filePath, fileBak);
                }
                catch (Exception)
                {
                    File.Delete(filePath);
                }

            }
            catch (Exception e)
            {
                throw new ApplicationException("Cannot remove existing file", e);
            }
        }

        /// <summary>
        /// Each attempt uses a new random name; the 21st failed attempt wraps its exception and
        /// throws.
        /// </summary>
        private static FileStream CreateTempStream(string dirName)
        {
            var tryCount = 0;
            while (true)
            {
                try
                {
                    return File.Create(Path.ChangeExtension(Path.Combine(dirName, Path.GetRandomFileName()), ".apj"));
                }
                catch (Exception e)
                {
                    if (tryCount == 20)
                        throw new Exception("Cannot create a temporary file for saving", e);
                }
                tryCount++;
            }
        }

        /// <summary>
        /// Tries "x.bak" first, then "x.1.bak" up to "x.19.bak", so "proj.apj" first yields
        /// "proj.bak". An existing candidate is deleted and then returned. A candidate whose check
        /// or delete throws is skipped in favour of the next one.
        /// </summary>
        private static string GetBackupName(string baseName)
        {
            for (var i = 0; i < 20; i++)
            {
                var ext = (i == 0) ? ".bak" : ("." + i + ".bak");
                var name = Path.ChangeExtension(baseName, ext);
                try
                {
                    if (File.Exists(name))
                    {
                        File.Delete(name);
                        return name;
                    }
                    return name;
                }
                catch (Exception)
                {
                }
            }
            throw new Exception("Cannot create backup file!");
        }

        private static void SaveTempFile(IEnumerable<IStreamProvider<Stream>> streams, Stream saveStream)
        {
            // FileMode.Create starts an empty package on the temporary stream, which is then
            // stamped with the current format version.
            using (var container = Package.Open(saveStream, FileMode.Create, FileAccess.ReadWrite))
            {
                container.PackageProperties.Version = AriusProject.ProjectFormatVersion.ToString();

                foreach (var stream in streams)
                {
                    var data = stream.GetStream();
                    // Each source is copied from its start, whatever its current position.
                    data.Position = 0;
                    // Only the file-name part of the provider name is used, so two providers with
                    // the same file name map to one part, and the later one replaces the earlier.
                    Uri partUri = PackUriHelper.CreatePartUri(new Uri(@".\" + Path.GetFileName(stream.GetName()), UriKind.Relative));

                    // Delete the part if it already exists.
                    if (container.PartExists(partUri))
                    {
                        container.DeletePart(partUri);
                    }

                    using (var destinationStream = container.CreatePart(partUri, stream.GetMimeType(), CompressionOption.Normal).GetStream())
                    {
                        data.CopyTo(destinationStream);
                    }
                }
            }

            saveStream.Flush();
        }

        public void SaveAs(string name, IEnumerable<IStreamProvider<Stream>> streams)
        {
            var fileName = Canonicalize(name);

            // Saving under the current path, compared without regard to case, reuses the open
            // handle when it can write. Otherwise the new file is created before the old handle is
            // closed, so a failed create leaves the current project open; a read-only handle on the
            // same file is closed first and reopened on failure, and the file is opened without
            // truncation so InternalSave still empties it only once the package is built.
            var samePath = string.Equals(this.fs.Name, fileName, StringComparison.InvariantCultureIgnoreCase);
            if (!this.fs.CanWrite || !samePath)
            {
                if (samePath)
                    this.CloseCurrentStream();

                FileStream fileStream;
                try
                {
                    fileStream = new FileStream(fileName, samePath ? FileMode.OpenOrCreate : FileMode.Create,
                        FileAccess.ReadWrite, FileShare.Read);
                }
                catch when (samePath)
                {
                    TryOpenReadOnly();
                    throw;
                }

                // The previous handle is released only now; when samePath is true it was already
                // closed above, so this call does nothing.
                this.CloseCurrentStream();

                FilePath = fileName;
                this.fs = fileStream;
                // The new handle is read-write, so the project becomes writable again even after
                // an earlier failed save.
                _isWritable = true;
            }

            this.InternalSave(streams);
        }

        /// <summary>
        /// Returns whether the caller may write. It is false for a forced read-only open, for a
        /// read-access open and for every fallback to TryOpenReadOnly.
        /// </summary>
        private bool OpenStream(string name, FileMode mode, FileAccess fileAccess = FileAccess.ReadWrite)
        {
            CloseCurrentStream();
            try
            {

                // FilePath is set before opening, because every fallback to TryOpenReadOnly opens
                // by this path.
                FilePath = Path.GetFullPath(name);
                if (_forceReadonly)
                {
                    TryOpenReadOnly();
                    return false;
                }
                else
                {
                    // FileShare.Read lets other processes read the file while this handle is open,
                    // but not write to it.
                    fs = File.Open(name, mode, fileAccess, FileShare.Read);
                }
                return fileAccess != FileAccess.Read;
            }
            // File can be locked by another user or somewhere on the network.
            catch (UnauthorizedAccessException)
            {
                TryOpenReadOnly();
                return false;
            }
            // Attempting to open a file which does not exist or which is owned by someone else will throw an exception with HRESULT 0x20/0x5, respectively.
            catch (IOException ex)
            {
                // Only the low 16 bits of the HRESULT are compared.
                var hr = Marshal.GetHRForException(ex) & 0xffff;
                if (hr == 0x20 || hr == 0x5)
                {
                    TryOpenReadOnly();
                    return false;
                }
                throw;
            }
        }

        private void TryOpenReadOnly()
        {
            // Read-only access that shares read, write and delete, so this handle can coexist with
            // other handles that write to or delete the file.
            this.fs = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
        }

        private string Canonicalize(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("File name is empty", "name");
            }

            // Trims surrounding whitespace and resolves to a full path, so the comparison in
            // SaveAs uses the same form as FilePath.
            return Path.GetFullPath(name.Trim());
        }

        private void CloseCurrentStream()
        {
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }
        }

        #region IDisposable Support

        public void Close()
        {
            CloseCurrentStream();
        }

        /// <summary>
        /// Cleanup is managed only: the finalizer passes false and closes nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~AriusProject() { this.Dispose(false); }

        #endregion IDisposable Support
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
