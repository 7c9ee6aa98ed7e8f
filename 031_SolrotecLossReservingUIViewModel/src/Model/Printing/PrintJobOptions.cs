/*
 * Holds the settings for print-to-file jobs: the output folder, the file-naming mode, the delete
 * and open prompts, the array data format, and the image quality with its DPI. The constructor
 * gives every field a default, including a folder under the shared data directory and a DPI
 * derived from the default High quality. One Serialize method handles both loading and saving. On
 * load it replaces a folder that is blank, or whose directory is missing, with the default. It
 * also fills a zero DPI from the loaded quality, so callers can use both values right after a
 * load.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.IO;
    using System.Linq.Expressions;
    using Belnevan.Client.Common;

    public class PrintJobOptions : ISpecialSerializer
    {
        /// <summary>
        /// The trailing backslash makes Path.GetDirectoryName in Serialize return this folder
        /// itself rather than its parent.
        /// </summary>
        private const string PrintedProjectFilesFolder = @"\PrintedProjectFiles\";

        private string _folder;
        private FileNameGenerationMode _fileNameGenerationMode;
        private bool _askBeforeDeletingFile;
        private bool _automaticallyOpenFile;
        private ArrayDataFormat _arrayDataFormat;
        private ImageQuality _imageQuality;
        private int _imageDpi;

        public PrintJobOptions()
        {
            _folder = GetFolder();
            _fileNameGenerationMode = FileNameGenerationMode.Auto;
            _askBeforeDeletingFile = true;
            _automaticallyOpenFile = false;
            _arrayDataFormat = ArrayDataFormat.Text;
            _imageQuality = ImageQuality.High;
            // DPI follows the starting quality only here; changing ImageQuality later through its
            // property leaves ImageDpi as it is.
            _imageDpi = ImageQualityHelper.GetImageDpi(_imageQuality);
        }


        #region Properties

        public string Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        public FileNameGenerationMode FileNameGenerationMode
        {
            get { return _fileNameGenerationMode; }
            set { _fileNameGenerationMode = value; }
        }

        public bool AskBeforeDeletingFile
        {
            get { return _askBeforeDeletingFile; }
            set { _askBeforeDeletingFile = value; }
        }


        public bool AutomaticallyOpenFile
        {
            get { return _automaticallyOpenFile; }
            set { _automaticallyOpenFile = value; }
        }

        public ArrayDataFormat ArrayDataFormat
        {
            get { return _arrayDataFormat; }
            set { _arrayDataFormat = value; }
        }

        public ImageQuality ImageQuality
        {
            get { return _imageQuality; }
            set { _imageQuality = value; }
        }

        /// <summary>
        /// These four flags have no backing field. Each is recomputed from ImageQuality on every
        /// read, and at most one of them is true at a time.
        /// </summary>
        public bool IsLowQuality
        {
            get { return ImageQuality == ImageQuality.Low; }
        }

        public bool IsMediumQuality
        {
            get { return ImageQuality == ImageQuality.Medium; }
        }

        public bool IsHighQuality
        {
            get { return ImageQuality == ImageQuality.High; }
        }

        public bool IsCustomQuality
        {
            get { return ImageQuality == ImageQuality.Custom; }
        }

        public int ImageDpi
        {
            get { return _imageDpi; }
            set { _imageDpi = value; }
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Builds the default output folder as DataDir followed by the PrintedProjectFiles folder
        /// with a trailing separator. The constructor uses it, and the load path falls back to it
        /// whenever a loaded folder is unusable.
        /// </summary>
        protected string GetFolder()
        {
            var folder = Belnevan.Client.Common.Utilities.DataDir + PrintedProjectFilesFolder;
            return folder;
        }

        #endregion
        #region Serialization

        public void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => Folder, "PrintJobOptions_Folder");
            // The check runs right after Folder is read and tests the directory part of the path.
            // A saved "C:\Data\Out\" checks "C:\Data\Out", while "C:\Data\Out" with no trailing
            // separator checks its parent "C:\Data". A root such as "C:\" yields null and is reset
            // to the default.
            if(isLoading)
            {
                if(string.IsNullOrWhiteSpace(Folder))
                {
                    Folder = GetFolder();
                }
                var folder = Path.GetDirectoryName(Folder);
                if(string.IsNullOrWhiteSpace(folder))
                {
                    Folder = GetFolder();
                }
                else if(!Directory.Exists(folder))
                {
                    Folder = GetFolder();
                }
            }
            s.Serialize(() => FileNameGenerationMode, "PrintJobOptions_FileNameGenerationMode");
            s.Serialize(() => AskBeforeDeletingFile, "PrintJobOptions_AskBeforeDeletingFile");
            s.Serialize(() => AutomaticallyOpenFile, "PrintJobOptions_AutomaticallyOpenFile");
            s.Serialize(() => ArrayDataFormat, "PrintJobOptions_ArrayDataFormat");
            s.Serialize(() => ImageQuality, "PrintJobOptions_ImageQuality");
            s.Serialize(() => ImageDpi, "PrintJobOptions_ImageDpi");
            // When saving, the method stops here, because the DPI fallback below applies only to
            // loaded data.
            if(!isLoading)
            {
                return;
            }
            // A loaded DPI of 0 counts as unset and is recomputed from ImageQuality, which has
            // already been read above. Any non-zero value is kept, even one that does not match
            // the quality.
            if(ImageDpi != 0)
            {
                return;
            }
            ImageDpi = ImageQualityHelper.GetImageDpi(ImageQuality);
        }

        #endregion
    }
}
