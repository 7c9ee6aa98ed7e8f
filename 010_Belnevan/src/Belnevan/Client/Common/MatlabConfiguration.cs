/*
 * Builds a small XML configuration document from application settings and resolves the directory
 * settings to folders the process can write to. The constructor reads each value through
 * GetAppSetting, which either applies a default or checks a directory with IsReadWriteDir and
 * falls back to FindReadWriteDir. GetConfiguration then fills the placeholders of a fixed template
 * with those values. The two static properties share a lazily built cache: the first read of
 * either one builds an instance, caches its XML and stores the data directory with a trailing
 * backslash, and later reads return the cached values.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;

namespace Belnevan.Client.Common
{
	public class MatlabConfiguration
	{
		private string _ConfigVer;
		private string _ServiceDirLocal;
		private string _SupportDir;
		private string _DataDir;
		private static string _HayneDataDir;
		private string _ShareDir;
		private string _UTCOffset;
		private string _MaxRangeFactor;
		private string _MaxIterations;
		private string _ChunkSize;
		private static string _MatlabConfigXML;

         /// <summary>
         /// The data directory is cached only together with the XML, so a value assigned through
         /// the setter before either property is first read is replaced when that first read builds
         /// the cache.
         /// </summary>
         public static string HayneDataDir
        {
            get
            {
                if (string.IsNullOrEmpty(MatlabConfiguration._MatlabConfigXML))
                {
                    MatlabConfiguration matlabConfig = new MatlabConfiguration();
                    MatlabConfiguration._MatlabConfigXML = matlabConfig.GetConfiguration();
                    _HayneDataDir = matlabConfig._DataDir;
                    if (!_HayneDataDir.EndsWith("\\"))
                    {
                          _HayneDataDir += "\\";
                    }
                }
                return _HayneDataDir;
            }
            set
            { _HayneDataDir = value; }
     }

        public static string MatlabConfigXML
        {
            get
            {
                if (string.IsNullOrEmpty(_MatlabConfigXML))
                {
                    MatlabConfiguration MatlabConfig = new MatlabConfiguration();
                    _MatlabConfigXML = MatlabConfig.GetConfiguration();
                     _HayneDataDir = MatlabConfig._DataDir;
                    if (!_HayneDataDir.EndsWith("\\"))
                    {
                        _HayneDataDir += "\\";
                    }
                }
                return _MatlabConfigXML;
            }
        }

		public MatlabConfiguration()
		{
			// Defaults apply only when the key is missing or empty; directory keys ignore their
			// default and are resolved by probing instead.
			this._ConfigVer        = this.GetAppSetting("ConfigVer",       "6");
			this._ServiceDirLocal  = this.GetAppSetting("ServiceDirLocal", "", true, false);
			this._SupportDir       = this.GetAppSetting("SupportDir",      "", true, false);
			this._DataDir          = this.GetAppSetting("DataDir",         "", true, false);
			// ShareDir passes TempOnly, so if the configured folder is not writable it falls back
			// straight to the TEMP location and skips the user folders.
			this._ShareDir         = this.GetAppSetting("ShareDir",        "", true, true);
            this._UTCOffset = this.GetAppSetting("UtcOffset", TimeZoneInfo.Local.BaseUtcOffset.ToString());

            // An offset such as "05:30:00" is cut to its hour with leading zeros trimmed, giving
            // "5". A leading minus sign is kept, so "-05:00:00" gives "-5". A zero offset
            // gives an empty string.
            if(this._UTCOffset.Contains<char>(':'))
                    {
                        // Splitting on both ':' and '-' drops any sign, so prefix[0] holds only
                        // the hour digits and the sign is restored from the original string; a
                        // value with no colon, such as "3", is kept as configured.
                        var prefix = _UTCOffset.Split(new char[] { ':', '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if(prefix.Length > 0)
                        {
                                var hour = prefix[0].TrimStart(new char[] { '0' });
                                this._UTCOffset = (this._UTCOffset.StartsWith("-") && hour.Length > 0 ? "-" : "") + hour;
                        }
                    }
            this._MaxRangeFactor = this.GetAppSetting("MaxRangeFactor", "2");
            this._MaxIterations = this.GetAppSetting("MaxIterations", "50000");
            this._ChunkSize =  this.GetAppSetting("ChunkSize", "100");
		}
 		/// <summary>
 		/// With VerifyReadWriteDirectory false, an empty setting yields Default. With it true, the
 		/// configured path is kept only if it passes the write test; otherwise a fallback folder is
 		/// searched, which may return an empty string.
 		/// </summary>
 		private string GetAppSetting(string Key, string Default = "", bool VerifyReadWriteDirectory = false, bool TempOnly = false)
         {
			if(VerifyReadWriteDirectory == false)
			{
				var result = ConfigurationManager.AppSettings[Key];
					if(string.IsNullOrEmpty(result) == false)
					{
                        return result;
                    }

				return Default;
			}

			string value = ConfigurationManager.AppSettings[Key];
			if (!this.IsReadWriteDir(value))
				return this.FindReadWriteDir(TempOnly);

			return value;
		}

		public string GetConfiguration()
		{
			//               0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6
			//               01234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890
			string xml = "<xml><ConfigVer>_CONFIGVER_</ConfigVer><ServiceDirLocal>_SERVICEDIRLOCAL_</ServiceDirLocal><SupportDir>_SUPPORTDIR_</SupportDir><DataDir>_DATADIR_</DataDir><ShareDir>_SHAREDIR_</ShareDir><UtcOffset>_UTCOFFSET_</UtcOffset><MaxRangeFactor>_MAXRANGEFACTOR_</MaxRangeFactor><MaxIterations>_MAXITERATIONS_</MaxIterations><ChunkSize>_CHUNKSIZE_</ChunkSize><ServiceName>_SERVICENAME_</ServiceName></xml>";

			// Each placeholder is replaced textually and values are not XML-escaped, so a path
			// containing '<' or '&' ends up in the output unchanged.
			return xml.Replace("_CONFIGVER_",         this._ConfigVer)
					  .Replace("_SERVICEDIRLOCAL_",   this._ServiceDirLocal)
					  .Replace("_SUPPORTDIR_",        this._SupportDir)
					  .Replace("_DATADIR_",           this._DataDir)
					  .Replace("_SHAREDIR_",          this._ShareDir)
					  .Replace("_UTCOFFSET_",         this._UTCOffset)
					  .Replace("_MAXRANGEFACTOR_",    this._MaxRangeFactor)
					  .Replace("_MAXITERATIONS_",     this._MaxIterations)
					  .Replace("_CHUNKSIZE_",         this._ChunkSize);

		}

        /// <summary>
        /// A directory passes when it exists or can be created and a file can be written to it and
        /// deleted again; an empty path or any exception during these steps gives false. Probing
        /// therefore creates the directory as a side effect.
        /// </summary>
        private bool IsReadWriteDir(string QualifiedDir)
        {
			bool Result = true;
			try
			{
				if(string.IsNullOrEmpty(QualifiedDir))
					return false;

				if(Directory.Exists(QualifiedDir) == false)
					Directory.CreateDirectory(QualifiedDir);

				QualifiedDir = QualifiedDir.Replace('/', '\\');
				if(QualifiedDir.EndsWith("\\")==false)
					QualifiedDir += "\\";

				// The file name is a new GUID with hyphens replaced by underscores, so it should
				// not clash with an existing file.
				string TempFile = QualifiedDir + Guid.NewGuid().ToString().Replace('-', '_');

				File.WriteAllText(TempFile, "Hi");

				File.Delete(TempFile);
			}
			catch(Exception ex)
			{
				Result = false;
			}

			return Result;
        }

        /// <summary>
        /// Candidates are tried in order, and the first writable one is returned: a subfolder of
        /// the Personal folder, then the product folder under ApplicationData, then the product
        /// folder under TEMP. An empty string means none of them passed.
        /// </summary>
        private string FindReadWriteDir(bool TempOnly = false)
        {
            string ProductName = Utilities.ApplicationName;

			if(TempOnly == false)
			{
				var SpecialFolderList = new[] {Environment.SpecialFolder.Personal, Environment.SpecialFolder.ApplicationData};
				string DirCandidate = string.Empty;
				foreach(Environment.SpecialFolder CurrentSpecial in SpecialFolderList)
				{
					if(CurrentSpecial == Environment.SpecialFolder.Personal)
						DirCandidate = Path.Combine(Environment.GetFolderPath(CurrentSpecial), @"Solrotec\Arius");
					else
						DirCandidate = Environment.GetFolderPath(CurrentSpecial) + "\\" + ProductName;

					if(this.IsReadWriteDir(DirCandidate))
						return DirCandidate;			
				}
			}

            // The TEMP fallback is used both when TempOnly is set and when both user folders fail
            // the write test.
            var tempDirectory = Environment.GetEnvironmentVariable("TEMP");
            if (!tempDirectory.EndsWith("\\"))
            {
                tempDirectory += "\\";
            }
            tempDirectory += ProductName;
            if (!this.IsReadWriteDir(tempDirectory))
            {
                return string.Empty;
            }

            return tempDirectory;
        }
	}
}
