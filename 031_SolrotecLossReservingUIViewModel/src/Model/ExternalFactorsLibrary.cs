using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Holds imported external factor sets together with their source file and audit fields, and
    /// stages dialog edits on clones until they are committed.
    /// </summary>
    public class ExternalFactorsLibrary : ISpecialSerializer
    {
        private Guid _id;

        /// <summary>
        /// Path and file name from where the external factors data were being imported
        /// </summary>
        private string _sourceFile;

        private string _name;
        private string _comments;

        private string _createdBy;
        private DateTime _createdOn;

        private string _lastModifiedBy;
        private DateTime _lastModifiedOn;

        private List<ExternalFactorsSet> _externalFactorSets;


        // For external factors management UI - Selection changes (user wants to interpolate) will NOT take effect until the
        // user clicks the OK button on the Dialog UI. Therefore, we need a way to save/cache these changes, WITHOUT applying them
        // right away. These "tmp" objects are the caching mechanism:
        // 1) TempExternalFactorsSets: clones of the items of this._externalFactorSets, which the UI grid edits
        // 2) this._externalFactorsSetsTuples: Item1 is one of the items of this._externalFactorSets; and Item2 is its
        // corresponding clone in TempExternalFactorsSets
        // 3) CommitSelectionChanges() copies the Interpolate selections from the clones back to the original items

        private List<ExternalFactorsSet> _tmpExternalFactorSets;

        /// <summary>
        /// Pairs each original set with its clone, so the selections made on the clones can be committed to the originals
        /// </summary>
        private List<Tuple<ExternalFactorsSet, ExternalFactorsSet>> _externalFactorsSetsTuples;


        public ExternalFactorsLibrary()
        {
            // Each new library gets a fresh Id; Serialize replaces it with the stored one when
            // loading.
            _id = Guid.NewGuid();
            _createdOn = DateTime.Now;
            _lastModifiedOn = DateTime.Now;
            _externalFactorSets = new List<ExternalFactorsSet>();
        }



        #region Properties

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string SourceFile
        {
            get { return _sourceFile; }
            set { _sourceFile = value; }
        }

        public string SourceFilePath
        {
            get
            {
                var retVal = string.Empty;
                try
                {
                    // Path errors from invalid characters are caught so a bad SourceFile yields an
                    // empty string instead of breaking bindings.
                    retVal = Path.GetDirectoryName(SourceFile);
                }
                catch (Exception e)
                {
                    var message = e.Message;
                }

                return retVal;
            }
        }

        public string SourceFileFriendlyName
        {
            get
            {
                var retVal = string.Empty;
                try
                {
                    // Same guard as SourceFilePath, returning an empty name on invalid paths.
                    retVal = Path.GetFileName(SourceFile);
                }
                catch (Exception e)
                {
                    var message = e.Message;
                }

                return retVal;
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { _createdOn = value; }
        }

        public string LastModifiedBy
        {
            get { return _lastModifiedBy; }
            set { _lastModifiedBy = value; }
        }

        public DateTime LastModifiedOn
        {
            get { return _lastModifiedOn; }
            set { _lastModifiedOn = value; }
        }

        public List<ExternalFactorsSet> ExternalFactorsSets
        {
            get { return _externalFactorSets; }
        }

        public List<ExternalFactorsSet> TempExternalFactorsSets
        {
            get
            {
                // Clones are built once on first access and reused until
                // ClearTempExternalFactorsSets resets them, so sets added afterwards have no
                // clone.
                if (_tmpExternalFactorSets == null)
                {
                    // Backup
                    _tmpExternalFactorSets = new List<ExternalFactorsSet>();
                    _externalFactorsSetsTuples = new List<Tuple<ExternalFactorsSet, ExternalFactorsSet>>();

                    foreach (var efs in _externalFactorSets)
                    {
                        var clonedEfs = efs.Clone();
                        _externalFactorsSetsTuples.Add(Tuple.Create(efs, clonedEfs));
                        _tmpExternalFactorSets.Add(clonedEfs);
                    }
                }
                return _tmpExternalFactorSets;
            }
        }

        #endregion Properties



        #region Methods


        /// <summary>
        /// Call this method to commit changes in the EFSs made using the Dialog
        /// </summary>
        public void CommitSelectionChanges()
        {
            // Throws if TempExternalFactorsSets was never read or was cleared, because the tuple
            // list is then null.
            foreach (var efsTuple in _externalFactorsSetsTuples)
                {
                // A null selection on a clone means no choice applies, so the original keeps its
                // value.
                if (efsTuple.Item2.Interpolate != null)
                    { efsTuple.Item1.Interpolate = efsTuple.Item2.Interpolate; }
                }
        }

        /// <summary>
        /// Call this method to prevent copying of EFS Selections (made via the Dialog) into the current One
        /// </summary>
        public void ClearTempExternalFactorsSets()
        {
            _tmpExternalFactorSets = null;
            _externalFactorsSetsTuples = null;
        }

        public List<string> GetExternalFactorsSetsUniqueFriendlyNames()
        {
            // Different libraries can produce the same friendly name, so duplicates are removed.
            var retVal = ExternalFactorsSets.Select(efs => efs.FriendlyName).Distinct().ToList();
            return retVal;
        }

        public ExternalFactorsSet LookUpExternalFactorsSet(Guid id)
        {
            return ExternalFactorsSets.FirstOrDefault(efs => efs.Id == id);
        }

        #endregion Methods

        public void Serialize(Serializer s, bool isLoading)
        {
            // The Guid goes through a string because the serializer handles it in that form; on
            // load the parsed value replaces the Id made by the constructor.
            string id = this.Id.ToString(); s.Serialize(() => id, "ExternalFactorsLibrary_Id"); if (isLoading) {  Id = Guid.Parse(id); }
            s.Serialize(() => SourceFile, "ExternalFactorsLibrary_SourceFile");
            s.Serialize(() => Name, "ExternalFactorsLibrary_Name");
            s.Serialize(() => Comments, "ExternalFactorsLibrary_Comments");
            s.Serialize(() => CreatedBy, "ExternalFactorsLibrary_CreatedBy");
            s.Serialize(() => CreatedOn, "ExternalFactorsLibrary_CreatedOn");
            s.Serialize(() => LastModifiedBy, "ExternalFactorsLibrary_LastModifiedBy");
            s.Serialize(() => LastModifiedOn, "ExternalFactorsLibrary_LastModifiedOn");
            // The count is written first and read back to decide how many sets to load; each
            // loaded set is created with this library as owner and appended, so loading expects an
            // empty list.
            int externalFactorsSetsCount = this.ExternalFactorsSets.Count; s.Serialize(() => externalFactorsSetsCount, "ExternalFactorsLibrary_ExternalFactorsSetCount"); for (int i = 0; i < externalFactorsSetsCount; i++) { ExternalFactorsSet externalFactorsSetsi = isLoading ? new ExternalFactorsSet(this) : this.ExternalFactorsSets[i]; s.Serialize(() => externalFactorsSetsi, "ExternalFactorsLibrary_ExternalFactorsSets" + (i + 1)); if (isLoading) {  ExternalFactorsSets.Add(externalFactorsSetsi); } }
        }
    }
}
