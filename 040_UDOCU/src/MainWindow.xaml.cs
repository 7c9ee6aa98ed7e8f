/*
 * Copies user-defined objects from one project file into other project files in a chosen folder,
 * and logs each attempt in a grid. Choosing a source file loads its first project, its catalog and
 * two JSON side tables, then lists its user-defined objects. Choosing a folder lists the writable
 * project files in it that can receive copies. Copy pairs each selected object with each checked
 * target: it opens the target, picks a free id, remaps formula references by type and name, adds
 * the object, patches the target's JSON properties and saves only if nothing failed. The source
 * project, its catalog and the side tables are shared window state, so a source file has to be
 * chosen before the folder and before copying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Prirebex.Model;
using Microsoft.Win32;
using ABCatalogItem = Belnevan.Client.Common.CatalogItem;
using ABMethodDefinition = Belnevan.Client.Common.MethodDefinition;
using ABFormulaNamespace = Belnevan.Client.Common.Formula.FormulaNamespace;
using ABIFormulaNamespace = Belnevan.Client.Common.Interfaces.IFormulaNamespace;
using NavigationTree = Solrotec.ReservePro.Service.Domain.NavigationTree;
using Interface = Prirebex.Model.Interface;
using WinForms = System.Windows.Forms;
using Newtonsoft.Json;

namespace UDOCU
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Keeps the leading dot so it can be compared with Path.GetExtension output; the wildcard
        /// form below serves as the folder search pattern and the file dialog filter.
        /// </summary>
        private const string _EXT = ".apj";
        private const string _ALL_EXT = "*.apj";
        private const string _CHECKED = "Checked";
        private const string _CHECKMARK = "√";
        private const string _DISPLAYID = "DisplayedID";
        private const string _DT_FMT = "yyyy.MM.dd HH:mm:ss.fff";
        private const string _FAILED = "Failed";
        private const string _FAILED_COLON = "Failed: ";
        private const string _FMT = "{0}|{1}|{2}";
        private const string _ID = "ID";
        private const string _LOG_FMT = "{0}: {1}";
        private const string _NAME = "Name";
        private const string _NEW_ID = "NewID";
        private const string _RESULTS = "Results";
        private const string _TARGET_FILE = "TargetFile";
        private const string _TYPE = "Type";
        private const string _UD = "User Defined";
        private const string _UDO_NAME = "UDOName";
        /// <summary>
        /// Opens only the source file; each target in the copy loop gets its own ProjectManager.
        /// </summary>
        private ProjectManager _controller = new ProjectManager();
        private int _lastSelected = -1;
        private ABCatalogItem _catalogRoot;
        /// <summary>
        /// Log table that lives as long as the window and keeps growing across Copy clicks until
        /// Clear Log empties it; new rows go on top.
        /// </summary>
        private DataTable _dt;
        /// <summary>
        /// First project of the source file, kept open because the copy loop reads table and method
        /// definitions from it; disposed when the window closes.
        /// </summary>
        private Solrotec.ReservePro.ObjectModel.Project _sourceProject;
        private XDocument _sourceNovusXml;
        private string _selectedFile;
        private string _selectedDirectory;
        /// <summary>
        /// Shape codes from the source file, keyed by the last three digits of an object id;
        /// rebuilt on every source load.
        /// </summary>
        Dictionary<int, int> _extendedShapes;
        Dictionary<int, bool> _fdaDisplayTotals;
        /// <summary>
        /// Number of target rows holding the checkmark, recomputed on each project grid selection
        /// change; together with the UDO selection it enables Copy.
        /// </summary>
        int _selectedProjects;
        /// <summary>
        /// Set by the Sorting handler so that the selection change following a column sort does not
        /// clear an existing checkmark; the selection handler resets it.
        /// </summary>
        private bool sorting;

        public MainWindow()
        {
            InitializeComponent();
            Setup();
        }

        /// <summary>
        /// The log columns set up here must match the names btnCopy_Click writes into each new row;
        /// the ID column holds the three-digit display id, not the full id.
        /// </summary>
        private void Setup()
        {
            _extendedShapes = new Dictionary<int, int>();
            _fdaDisplayTotals = new Dictionary<int, bool>();
            grdUDOs.SelectedCellsChanged += grdUDOs_SelectedCellsChanged;
            grdProjects.SelectedCellsChanged += grdProjects_SelectedCellsChanged;
            this.Closing += MainWindow_Closing;
            this._dt = new DataTable();
            _dt.Columns.Add(_TYPE, typeof(string));
            _dt.Columns.Add(_ID, typeof(string));
            _dt.Columns.Add(_NEW_ID, typeof(string));
            _dt.Columns.Add(_UDO_NAME, typeof(string));
            _dt.Columns.Add(_TARGET_FILE, typeof(string));
            this._dt.Columns.Add(_RESULTS, typeof(string));
        }

        /// <summary>
        /// Looks up the shape by id % 1000, so a full id ending in 503 uses key 503; an id with no
        /// entry counts as not a full development array.
        /// </summary>
        private bool IsFda(int id)
        {
            if (!_extendedShapes.Keys.Contains(id % 1000))
            {
                return false;
            }
            if (_extendedShapes[id % 1000] == (int)Prirebex.Model.Interface.ValueShape.FullDevelopmentArray)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup as IsFda but tests for the triangle index shape; unknown ids return false.
        /// </summary>
        private bool IsTriangleIndex(int id)
        {
            if (!_extendedShapes.Keys.Contains(id % 1000))
            {
                return false;
            }
            if (_extendedShapes[id % 1000] == (int)Prirebex.Model.Interface.ValueShape.TriangleIndex)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only meaningful for ids that IsFda accepts; an id with no entry means totals are not
        /// displayed.
        /// </summary>
        private bool CheckIfFdaDisplaysTotals(int id)
        {
            if (!_fdaDisplayTotals.Keys.Contains(id % 1000))
            {
                return false;
            }
            return _fdaDisplayTotals[id % 1000];
        }
        /// <summary>
        /// Both maps are reset first, so a source file that lacks either JSON property leaves that
        /// map empty and keeps nothing from the previously loaded file.
        /// </summary>
        private void StoreExtendedAriusProjectData(XDocument sourceNovusXml)
        {
            _extendedShapes = new Dictionary<int, int>();
            _fdaDisplayTotals = new Dictionary<int, bool>();
            var root = sourceNovusXml.Root;
            // Each JsonProperty element names its property in its first attribute and holds a JSON
            // dictionary as its text; the query is lazy and runs once for each lookup below.
            var props = root.Descendants("JsonProperty").Select(xe => new { shape = xe.FirstAttribute.Value, value = xe.Value });
            var extShapes = (from x in props
                             where x.shape == "ExtendedShapes"
                             select x).FirstOrDefault();
            if (extShapes != null)
            {
                var jsonValue = extShapes.value;
                // The JSON object's keys become int keys, which is the id % 1000 form that IsFda
                // and IsTriangleIndex look up.
                var arrExtShape = JsonConvert.DeserializeObject<Dictionary<int, int>>(jsonValue);
                _extendedShapes = arrExtShape;
            }
            var fda = (from x in props
                       where x.shape == "FdaDisplayTotals"
                       select x).FirstOrDefault();
            if (fda != null)
            {
                var jsonValue = fda.value;
                var blnFdaTotals = JsonConvert.DeserializeObject<Dictionary<int, bool>>(jsonValue);
                _fdaDisplayTotals = blnFdaTotals;
            }
        }
        /// <summary>
        /// Unhooks the grid handlers so that nothing runs against disposed tables while closing;
        /// every exception is swallowed so it cannot block the window from closing.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                grdUDOs.SelectedCellsChanged -= grdUDOs_SelectedCellsChanged;
                grdProjects.SelectedCellsChanged -= grdProjects_SelectedCellsChanged;
                this.Closing -= MainWindow_Closing;
                if (_sourceProject != null)
                {
                    _sourceProject.Dispose();
                }
                DisposeDts();
            }
            catch { }
        }

        /// <summary>
        /// Each grid that has data is expected to be bound to a DataView, and its underlying table
        /// is disposed.
        /// </summary>
        private void DisposeDts()
        {
            foreach (System.Windows.Controls.DataGrid grd in new System.Windows.Controls.DataGrid[] { grdUDOs, grdProjects, grdLog })
            {
                if (grd.ItemsSource != null)
                {
                    ((System.Data.DataView)grd.ItemsSource).Table.Dispose();
                }
            }
        }

        /// <summary>
        /// Clicking a target row switches its checkmark on or off, so the grid's selection works as
        /// a multi-select toggle.
        /// </summary>
        private void grdProjects_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            DataView data = grdProjects.ItemsSource as DataView;
            if (data == null || grdProjects.SelectedIndex < 0)
            {
                return;
            }
            DataRow row = data[grdProjects.SelectedIndex].Row;
            if (string.IsNullOrWhiteSpace(row[_CHECKED].ToString()))
            {
                row[_CHECKED] = _CHECKMARK;
            }
            else
            {
                // A selection change caused by sorting would otherwise uncheck the row that is
                // still selected.
                if (!sorting)
                {
                    row[_CHECKED] = string.Empty;
                }
            }
            // Counts only rows whose Checked cell equals the checkmark; empty strings count as
            // unchecked.
            _selectedProjects = data.OfType<DataRowView>().Count(r => object.Equals(r.Row[_CHECKED], _CHECKMARK));
            this.OnGridSelectedCellsChanged();
            sorting = false;
        }

        /// <summary>
        /// Keeps exactly one checkmark on the selected row, as a visual cue; a SelectedIndex of -1
        /// clears every row.
        /// </summary>
        private void grdUDOs_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            DataView data = grdUDOs.ItemsSource as DataView;
            if (data == null)
            {
                return;
            }
            for (int counter = 0; counter < data.Count; counter++)
            {
                data[counter].Row[_CHECKED] = counter == grdUDOs.SelectedIndex ? _CHECKMARK : string.Empty;
            }
            this.OnGridSelectedCellsChanged();
        }

        private void OnGridSelectedCellsChanged()
        {
            // Copy works from the UDO grid's selected items and the checked target rows, so it
            // needs at least one of each.
            btnCopy.IsEnabled = _selectedProjects > 0 && grdUDOs.SelectedCells.Count > 0;
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = _EXT,
                Filter = "Arius Files |" + _ALL_EXT
            };

            bool? result = dlg.ShowDialog();
            // Choosing the same file again skips the reload and keeps the current grids.
            if ((result == true) && (_selectedFile != dlg.FileName))
            {
                WinForms.Cursor holdCursor = WinForms.Cursor.Current;
                try
                {
                    WinForms.Cursor.Current = WinForms.Cursors.WaitCursor;
                    lblFile.Text = string.Empty;
                    lblFile.Visibility = Visibility.Hidden;
                    _selectedFile = dlg.FileName;
                    this.GetUDOs();
                }
                finally
                {
                    WinForms.Cursor.Current = holdCursor;
                }
            }
            // When no folder has been chosen yet, the source file's own folder becomes the target
            // folder; otherwise the list is refreshed only when it is that same folder, so the
            // newly chosen source file drops out of the target list.
            var file = string.IsNullOrEmpty(_selectedFile) ? null : Path.GetDirectoryName(_selectedFile);
            if (lblDirectory.Text != null && string.IsNullOrWhiteSpace(lblDirectory.Text.ToString()))
            {
                _selectedDirectory = file;
                this.PopulateProjects();
            }
            else
            {
                if (_selectedDirectory == file)
                {
                    PopulateProjects();
                }
            }
        }

        /// <summary>
        /// The order matters: the project list gives the source project, the XML gives the side
        /// tables, and the catalog feeds the grid.
        /// </summary>
        private void GetUDOs()
        {
            try
            {
                var projList = _controller.OpenProjectAndReturnProjectList(_selectedFile);
                this._sourceProject = projList[0];
                var xml = _controller.OpenProjectAndReturnNovusXml(_selectedFile);
                this.StoreExtendedAriusProjectData(xml);
                this._catalogRoot = this._sourceProject.GetCatalog();
                this.PopulateSourceGridView(_catalogRoot);
                // The folder button stays disabled until a source file has loaded without error.
                btnSelectDirectory.IsEnabled = _selectedFile.Trim().Length > 0;
                lblFile.Text = _selectedFile;
                lblFile.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // Clearing the name lets the user choose the same file again, because the click
                // handler skips a name equal to the current one.
                _selectedFile = string.Empty;
                grdUDOs.ItemsSource = null;
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Top-level catalog groups 1000, 5000, 6000 and 7000 supply the leaf sequences, which are
        /// passed in this order and so appear in the grid in this order.
        /// </summary>
        private void PopulateSourceGridView(ABCatalogItem catalogRoot)
        {
            IEnumerable<ABCatalogItem> hierarchyTree = null;
            IEnumerable<ABCatalogItem> exhibitTree = null;
            IEnumerable<ABCatalogItem> summaryTree = null;
            IEnumerable<ABCatalogItem> outputTree = null;

            foreach (ABCatalogItem c in catalogRoot.Children)
            {
                switch (c.Id)
                {
                    case 1000: hierarchyTree = c.TraverseLeafs();
                        break;
                    case 5000: exhibitTree = c.TraverseLeafs();
                        break;
                    case 6000: summaryTree = c.TraverseLeafs();
                        break;
                    case 7000: outputTree = c.TraverseLeafs();
                        break;
                }
            }
            DataTable dt = this.GetDataTableForUdoGrid(hierarchyTree, exhibitTree, summaryTree, outputTree);
            // Unbinds the old view before binding the new table.
            if (grdUDOs.ItemsSource != null)
            {
                grdUDOs.ItemsSource = null;
            }
            grdUDOs.ItemsSource = dt.DefaultView;
            _lastSelected = -1;
        }

        /// <summary>
        /// Casts to the interface so the ReturnHt overload that loads data objects by category is
        /// chosen.
        /// </summary>
        private Hashtable PopulateHtOfUdoIds(ABCatalogItem catalogRoot, string key, ABFormulaNamespace fns)
        {
            return ReturnHt(key, (ABIFormulaNamespace)fns);
        }

        /// <summary>
        /// Builds a map from "Category|Name|TargetFile" to object id for every user-defined data
        /// object, covering each category. Only the third part of the key is reused, so every entry
        /// shares the target file name. Example: a target object in category C named P with id 503
        /// gives the key "C|P|B.apj" and the value 503. A repeated category and name pair keeps the
        /// last id seen.
        /// </summary>
        private Hashtable ReturnHt(string key, ABIFormulaNamespace fns)
        {
            Hashtable hlist = new Hashtable();
            string[] keys = key.Split('|');
            foreach (Interface.DataObjectCategory enum_value in Enum.GetValues(typeof(Interface.DataObjectCategory)))
            {
                foreach (var item in fns.LoadDataObjects(enum_value).Where(t => Solrotec.ReservePro.Services.XEngine.IsUserDefined(t.Item1.Id)))
                {
                    string tempKey = string.Format("{0}|{1}|{2}", enum_value, item.Item1.Name, keys[2]);
                    hlist[tempKey] = item.Item1.Id;
                }
            }
            return hlist;
        }

        /// <summary>
        /// The rows are sorted by the last three digits within each tree, and the trees are
        /// appended one after another, so the grid is grouped by tree and ordered by display id
        /// inside each group.
        /// </summary>
        private DataTable GetDataTableForUdoGrid(params IEnumerable<ABCatalogItem>[] trees)
        {
            DataTable dt = null;
            dt = new DataTable();
            dt.Columns.Add(_CHECKED, typeof(string));
            dt.Columns.Add(_TYPE, typeof(string));
            dt.Columns.Add(_ID, typeof(int));
            dt.Columns.Add(_DISPLAYID, typeof(int));
            dt.Columns.Add(_NAME, typeof(string));
            foreach (IEnumerable<ABCatalogItem> tree in trees)
            {
                foreach (ABCatalogItem item in tree.Where(t => Solrotec.ReservePro.Services.XEngine.IsUserDefined(t.Id)).OrderBy(t => (t.Id % 1000)))
                {
                    if (IsObjectRecognized(item.Id, item.DataObjectType))
                    {
                        DataRow row = dt.NewRow();
                        row[_CHECKED] = string.Empty;
                        row[_TYPE] = item.DataObjectType.ToString();
                        row[_ID] = item.Id;
                        // A full id ending in 503 is shown as 503; the copy loop also tries this
                        // value first as the new id in the target.
                        row[_DISPLAYID] = item.Id % 1000;
                        row[_NAME] = item.Name;
                        dt.Rows.Add(row);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Builds a NavigationTree for each child recursively, marks a node as a leaf when it has
        /// no children, and sorts each sibling list with NavigationTree's own ordering.
        /// </summary>
        private IList<NavigationTree> GetNavigation(ABCatalogItem catalogItem, NavigationTree parent = null)
        {
            List<NavigationTree> tree = new List<NavigationTree>();
            foreach (var c in catalogItem.Children)
            {
                var node = new NavigationTree(c.Id, c.Name, parent)
                {
                    DataObjectType = c.DataObjectType
                };

                var treeItems = GetNavigation(c, node);
                node.ChildNodes = treeItems;
                node.IsLeaf = treeItems.Count == 0;
                tree.Add(node);
            }
            tree.Sort();
            return tree;
        }

        /// <summary>
        /// Only hierarchy, exhibit, summary and workspace objects are listed or matched; any other
        /// type returns false.
        /// </summary>
        private bool IsObjectRecognized(int id, DataObjectType dataObjectType)
        {
            switch (dataObjectType)
            {
                case DataObjectType.Hierarchy:
                case DataObjectType.Exhibit:
                case DataObjectType.Summary:
                case DataObjectType.Workspace:
                    return true;
            }
            return false;
        }

        private void btnSelectDirectory_Click(object sender, RoutedEventArgs e)
        {
            using (WinForms.FolderBrowserDialog dlg = new WinForms.FolderBrowserDialog())
            {
                // Starts the folder browser in the source file's folder when a file is loaded.
                if (lblFile.Text != null && !string.IsNullOrWhiteSpace(lblFile.Text.ToString()))
                {
                    dlg.SelectedPath = Path.GetDirectoryName(lblFile.Text.ToString());
                }
                if (dlg.ShowDialog() == WinForms.DialogResult.OK)
                {
                    _selectedDirectory = dlg.SelectedPath;
                    this.PopulateProjects();
                }
            }
        }

        /// <summary>
        /// Rebuilds the target list from scratch, so every checkmark is lost; the label is updated
        /// even when the folder is blank.
        /// </summary>
        private void PopulateProjects()
        {
            lblDirectory.Text = _selectedDirectory;
            if (!string.IsNullOrWhiteSpace(_selectedDirectory))
            {
                DataTable dt = new DataTable();
                dt.Columns.Add(_CHECKED, typeof(string));
                dt.Columns.Add("Files", typeof(string));
                // A three-letter wildcard extension can also match longer extensions, which is why
                // the extension is checked again below.
                string[] filePaths = Directory.GetFiles(_selectedDirectory, _ALL_EXT);
                foreach (string filePath in filePaths)
                {
                    FileInfo info = new FileInfo(filePath);
                    // Skips read-only files, any extension other than exactly ".apj" (the
                    // comparison is case-sensitive), the source file itself (compared by full
                    // path) and one file excluded by name.
                    if (!info.IsReadOnly && Path.GetExtension(filePath).Equals(_EXT) && filePath != _selectedFile && !filePath.EndsWith("ODP_Mack_Hayne_2 - Base.apj"))
                    {
                        DataRow row = dt.NewRow();
                        row[0] = string.Empty;
                        row[1] = Path.GetFileName(filePath);
                        dt.Rows.Add(row);
                    }
                }
                if (grdProjects.ItemsSource != null)
                {
                    this.grdProjects.ItemsSource = null;
                }
                this.grdProjects.ItemsSource = dt.DefaultView;
            }
        }

        /// <summary>
        /// Tries every selected UDO against every checked target and adds one log row for each
        /// pair. Each target is opened separately, changed in memory, saved only if no error was
        /// recorded, and then disposed.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            Hashtable htIds = new Hashtable();
            WinForms.Cursor holdCursor = WinForms.Cursor.Current;
            WinForms.Cursor.Current = WinForms.Cursors.WaitCursor;
            try
            {
                // The UDO grid's selected items, not its Checked column, decide what gets copied.
                foreach (DataRowView item in grdUDOs.SelectedItems)
                {
                    DataObjectType dataObjectType = (DataObjectType)Enum.Parse(typeof(DataObjectType), item[_TYPE].ToString());
                    int id = Int32.Parse(item[_ID].ToString());
                    string displayId = item[_DISPLAYID].ToString();
                    string displayName = item[_NAME].ToString();
                    foreach (DataRow row in ((System.Data.DataView)grdProjects.ItemsSource).Table.Rows)
                    {
                        // The shape flags come from the source side tables through id % 1000 and
                        // do not depend on the target row.
                        bool hasFDA = IsFda(id);
                        bool hasIndex = IsTriangleIndex(id);
                        bool fdaDisplaysTotals = false;
                        if (hasFDA)
                        {
                            fdaDisplaysTotals = CheckIfFdaDisplaysTotals(id);
                        }
                        if (row[_CHECKED].ToString() == _CHECKMARK)
                        {
                            StringBuilder Err = new StringBuilder();
                            DataRow newRow = this._dt.NewRow();
                            string tgtAPJ = row[1].ToString();
                            string status = "Successfully copied";

                            newRow[_TYPE] = dataObjectType.ToString();
                            newRow[_ID] = item[_DISPLAYID].ToString();
                            newRow[_UDO_NAME] = displayName;
                            newRow[_TARGET_FILE] = tgtAPJ;

                            ProjectManager pm = new ProjectManager();
                            // The target path is the chosen folder plus the file name from the
                            // second grid column.
                            var targetFile = _selectedDirectory + @"\" + tgtAPJ;
                            List<Solrotec.ReservePro.ObjectModel.Project> projList = null;
                            XDocument tgtXml = null;
                            try
                            {
                                projList = pm.OpenProjectAndReturnProjectList(targetFile);
                                tgtXml = pm.OpenProjectAndReturnNovusXml(targetFile);
                            }
                            catch (Exception)
                            {
                                // A target that cannot be opened is logged below and skipped.
                            }
                            // Either open may have failed; the failure is logged, any projects
                            // that did open are disposed, and the loop moves on to the next
                            // target.
                            if (projList == null || tgtXml == null)
                            {
                                newRow[_NEW_ID] = _FAILED;
                                newRow[_RESULTS] = _FAILED_COLON + "Unable to open target file";
                                _dt.Rows.InsertAt(newRow, 0);
                                if (projList != null)
                                {
                                    foreach (Solrotec.ReservePro.ObjectModel.Project p in projList)
                                    {
                                        p.Dispose();
                                    }
                                }
                                continue;
                            }
                            int nextId = 0;
                            // The source namespace is used to find the category of formula tokens
                            // that do not carry one.
                            ABIFormulaNamespace sourceProject = new ABFormulaNamespace(_catalogRoot);
                            if (projList.Count > 0)
                            {
                                ABCatalogItem catalogRoot = projList[0].GetCatalog();
                                // Looks in the target's "User Defined" folder under the group
                                // whose id equals the numeric type value, and picks the new id
                                // with GetNextId.
                                nextId = GetNextId(catalogRoot.Children.First(c => c.Id == (int)dataObjectType)[_UD].Children, displayId);

                                newRow[_NEW_ID] = nextId.ToString();
                                ABFormulaNamespace fns = new ABFormulaNamespace(catalogRoot);
                                // The duplicate check key has the form "Type|Name|TargetFile", for
                                // example "Exhibit|Ratio|B.apj".
                                string targetKey = string.Format(_FMT, newRow[_TYPE].ToString(), displayName, tgtAPJ);
                                // Builds the target's category-and-name to id map, used to remap
                                // formula references to ids that exist in the target.
                                htIds = this.PopulateHtOfUdoIds(catalogRoot, targetKey, fns);
                                var targetUDOs = GetTargetUdos(catalogRoot, targetKey);
                                var srcProj = _sourceProject;
                                var def = srcProj.GetTableDefinition(id);
                                // A copy happens only when no listed object in the target has the
                                // same type and name; otherwise the pair is logged as already
                                // present.
                                if (targetUDOs[targetKey] == null)
                                {
                                    // The target XML patch below is applied only for the first
                                    // project in the list; later projects get the object but skip
                                    // the JSON update.
                                    bool isprimary = true;
                                    foreach (var proj in projList)
                                    {
                                        ABCatalogItem targetCatlog = proj.GetCatalog();
                                        try
                                        {
                                            // When CanUpdate returns false, that project is
                                            // skipped and no error is recorded for it.
                                            if (pm.CanUpdate(targetFile))
                                            {
                                                switch (dataObjectType)
                                                {
                                                    case DataObjectType.Exhibit:
                                                        // A DisplayDecimals value of true becomes -1 and
                                                        // false becomes 0, and the formula is remapped to
                                                        // target ids before the exhibit is added.
                                                        proj.AddNewExhibit(nextId, displayName, def.ShortName,
                                                            Interface.DisplayType.Numeric, def.DisplayDecimals ? (short)-1 : (short)0, def.HasSDF,
                                                            this.ValidateFormulaReturnAdjustedFormula(sourceProject, def.Formula, htIds, targetKey),
                                                            def.ExhibitType);
                                                        break;
                                                    case DataObjectType.Hierarchy:
                                                        {
                                                            proj.AddNewInput(nextId, displayName, def.ShortName, def.Shape, Interface.DisplayType.Numeric,
                                                                def.DisplayDecimals ? (short)-1 : (short)0,
                                                                this.ValidateFormulaReturnAdjustedFormula(sourceProject, def.Formula, htIds, targetKey),
                                                                def.IsResizable);
                                                            // The break leaves the switch, so non-primary
                                                            // projects skip the XML patch.
                                                            if (isprimary == false)
                                                            {
                                                                break;
                                                            }
                                                            //==UDO Copy should add this IndexExtendedValueShape notes                                                
                                                            Dictionary<int, int> arrExtShape = new Dictionary<int, int>();
                                                            Dictionary<int, bool> dicFdaDisplays = new Dictionary<int, bool>();
                                                            // The target XML must already hold both JSON
                                                            // properties; a missing one throws, and the catch
                                                            // below records it as the error for this pair.
                                                            var root = tgtXml.Root;
                                                            var props = root.Descendants("JsonProperty").Select(xe => new { shape = xe.FirstAttribute.Value, value = xe.Value });
                                                            var extShapes = (from x in props
                                                                             where x.shape == "ExtendedShapes"
                                                                             select x).FirstOrDefault();
                                                            if (extShapes != null)
                                                            {
                                                                var jsonValue = extShapes.value;
                                                                arrExtShape = JsonConvert.DeserializeObject<Dictionary<int, int>>(jsonValue);
                                                            }
                                                            else
                                                            {
                                                                throw new Exception("Save target APJ in v3.1 or later");
                                                            }
                                                            var fda = (from x in props
                                                                       where x.shape == "FdaDisplayTotals"
                                                                       select x).FirstOrDefault();
                                                            if (fda != null)
                                                            {
                                                                var jsonValue = fda.value;
                                                                dicFdaDisplays = JsonConvert.DeserializeObject<Dictionary<int, bool>>(jsonValue);
                                                            }
                                                            else
                                                            {
                                                                throw new Exception("Save target APJ in v3.1 or later");
                                                            }
                                                            // A triangle index takes priority; the break leaves
                                                            // the switch, so the full development array and
                                                            // totals steps do not run for it.
                                                            if (hasIndex)
                                                            {
                                                                // The new entry is added only when the target has no
                                                                // entry for the new id, and the element text is
                                                                // replaced with the whole re-serialized map.
                                                                if (!arrExtShape.Keys.Contains(nextId))
                                                                {
                                                                    arrExtShape.Add(nextId, (int)Interface.ValueShape.TriangleIndex);
                                                                    var jsonValue = JsonConvert.SerializeObject(arrExtShape);
                                                                    var xelTargetAriusProject = root.Descendants("JsonProperty").Where(x => x.FirstAttribute.Value == "ExtendedShapes").FirstOrDefault();
                                                                    if (xelTargetAriusProject != null)
                                                                        xelTargetAriusProject.Value = jsonValue;
                                                                }
                                                                break;
                                                            }
                                                            // The new id is recorded as a full development array
                                                            // in the target's ExtendedShapes property when the
                                                            // source object has that shape.
                                                            if (hasFDA)
                                                            {
                                                                if (!arrExtShape.Keys.Contains(nextId))
                                                                {
                                                                    arrExtShape.Add(nextId, (int)Interface.ValueShape.FullDevelopmentArray);
                                                                    var jsonValue = JsonConvert.SerializeObject(arrExtShape);
                                                                    var xelTargetAriusProject = root.Descendants("JsonProperty").Where(x => x.FirstAttribute.Value == "ExtendedShapes").FirstOrDefault();
                                                                    if (xelTargetAriusProject != null)
                                                                        xelTargetAriusProject.Value = jsonValue;
                                                                }
                                                            }
                                                            // The totals flag is added only when the target has
                                                            // no entry for the new id; both paths then leave the
                                                            // switch.
                                                            if (fdaDisplaysTotals)
                                                            {
                                                                if (!dicFdaDisplays.Keys.Contains(nextId))
                                                                {
                                                                    dicFdaDisplays.Add(nextId, true);
                                                                    var jsonValue = JsonConvert.SerializeObject(dicFdaDisplays);
                                                                    var xelTargetAriusProject = root.Descendants("JsonProperty").Where(x => x.FirstAttribute.Value == "FdaDisplayTotals").FirstOrDefault();
                                                                    if (xelTargetAriusProject != null)
                                                                        xelTargetAriusProject.Value = jsonValue;
                                                                    break;
                                                                }
                                                                break;
                                                            }

                                                            break;
                                                        }
                                                    case DataObjectType.Summary:
                                                    case DataObjectType.Workspace:
                                                        {

                                                            // Summary and workspace objects are copied as method
                                                            // definitions carrying the new id, and every column
                                                            // formula is remapped before the method is added.
                                                            var definition = this.GetDefinition(_sourceProject, id, nextId);
                                                            if (this.HasValidFormulas(sourceProject, definition, htIds, targetKey))
                                                            {
                                                                proj.AddNewMethod(definition);
                                                            }
                                                            else
                                                            {
                                                                throw new ApplicationException(_FAILED_COLON + "Invalid Formula");
                                                            }
                                                            break;
                                                        }
                                                    case DataObjectType.Assumption:
                                                        // Added with no shape, no formula and not resizable.
                                                        proj.AddNewInput(nextId, displayName, def.ShortName, Interface.ValueShape.None,
                                                            Interface.DisplayType.Numeric, def.DisplayDecimals ? (short)-1 : (short)0, null, false);
                                                        break;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors from each project are collected, and a
                                            // message already present is not appended again, so
                                            // the same failure across several projects appears
                                            // once.
                                            newRow[_NEW_ID] = _FAILED;
                                            var exceptionMsg = ex.Message + FormatInnerMessages(ex.InnerException);
                                            if (Err.Length == 0)
                                            {
                                                Err.Append(exceptionMsg);
                                            }
                                            else
                                            {
                                                if (!Err.ToString().Contains(exceptionMsg))
                                                {
                                                    Err.Append(string.Format(" | {0}", exceptionMsg));
                                                }
                                            }
                                        }
                                        isprimary = false;
                                    }
                                    // Saving happens only when every project added the object
                                    // without error, so a target is never saved half-updated.
                                    if (Err.Length > 0)
                                    {
                                        status = Err.ToString();
                                    }
                                    else
                                    {
                                        pm.SaveProjectList(projList, targetFile, tgtXml);
                                    }
                                }
                                else
                                {
                                    newRow[_NEW_ID] = _FAILED;
                                    status = string.Format("Failed: {0}: {1} is already in {2}. No action taken", dataObjectType.ToString(), displayName, tgtAPJ);
                                }
                            }
                            else
                            {
                                // The target opened but returned no projects.
                                newRow[_NEW_ID] = _FAILED;
                                status = _FAILED_COLON + "No segments found - nothing copied";
                            }
                            newRow[_RESULTS] = status;
                            // Both branches put the row at the top; the log shows the newest
                            // first.
                            if (_dt.Rows.Count == 0)
                            {
                                _dt.Rows.Add(newRow);
                            }
                            else
                            {
                                _dt.Rows.InsertAt(newRow, 0);
                            }
                            // Every opened target project is disposed whatever the result.
                            foreach (Solrotec.ReservePro.ObjectModel.Project srcProj in projList)
                            {
                                srcProj.Dispose();
                            }
                        }
                    }
                }
                // Binding again refreshes the log grid with the accumulated rows.
                this.grdLog.ItemsSource = _dt.DefaultView;
            }
            finally
            {
                WinForms.Cursor.Current = holdCursor;
            }
        }

        /// <summary>
        /// Joins the row's values with '|' and drops the trailing separator; values A, B and C
        /// become "A|B|C".
        /// </summary>
        private string StackNewRowData(DataRow newRow)
        {
            StringBuilder bldr = new StringBuilder();
            foreach (var item in newRow.ItemArray)
            {
                bldr.Append(string.Format("{0}|", item.ToString()));
            }
            bldr.Length -= 1;
            return bldr.ToString();
        }

        /// <summary>
        /// Collects the same four catalog groups as the source grid and maps the listed objects of
        /// the target by type and name.
        /// </summary>
        private Hashtable GetTargetUdos(ABCatalogItem catalogRoot, string key)
        {
            IEnumerable<ABCatalogItem> hierarchyTree = null;
            IEnumerable<ABCatalogItem> exhibitTree = null;
            IEnumerable<ABCatalogItem> summaryTree = null;
            IEnumerable<ABCatalogItem> outputTree = null;
            foreach (ABCatalogItem c in catalogRoot.Children)
            {
                switch (c.Id)
                {
                    case 1000:
                        hierarchyTree = c.TraverseLeafs();
                        break;
                    case 5000:
                        exhibitTree = c.TraverseLeafs();
                        break;
                    case 6000:
                        summaryTree = c.TraverseLeafs();
                        break;
                    case 7000:
                        outputTree = c.TraverseLeafs();
                        break;
                }
            }
            return ReturnHt(key, hierarchyTree, exhibitTree, summaryTree, outputTree);
        }
        /// <summary>
        /// The map's keys use the same "Type|Name|TargetFile" form as the copy loop's targetKey, so
        /// a lookup by that key finds a same-named object of the same type.
        /// </summary>
        private Hashtable ReturnHt(string key, params IEnumerable<ABCatalogItem>[] trees)
        {
            Hashtable hlist = new Hashtable();
            string[] keys = key.Split('|');
            foreach (IEnumerable<ABCatalogItem> tree in trees)
            {
                // A last-three-digit value from 501 to 999 marks the user-defined range here; an
                // id ending in 500 or lower is ignored.
                var udoItems = tree.Where(t => t.Id % 1000 > 500);
                foreach (ABCatalogItem item in udoItems)
                {
                    if (IsObjectRecognized(item.Id, item.DataObjectType))
                    {
                        string tempKey = string.Format("{0}|{1}|{2}", item.DataObjectType, item.Name, keys[2]);
                        hlist[tempKey] = item.Id;
                    }
                }
            }
            return hlist;
        }

        /// <summary>
        /// Rewrites each column's formula in place with target ids. An unknown reference throws
        /// from the helper and reaches the copy loop's catch, so the method returns true once every
        /// column has been remapped.
        /// </summary>
        private bool HasValidFormulas(ABIFormulaNamespace sourceProject, ABMethodDefinition defination, Hashtable htIds, string ipKey)
        {
            for (int counter = 0; counter < defination.Columns.Count; counter++)
            {
                defination.Columns[counter].Formula =
                    this.ValidateFormulaReturnAdjustedFormula(
                        sourceProject, defination.Columns[counter].Formula, htIds, ipKey);
            }
            return true;
        }

        /// <summary>
        /// Walks the tokens of a formula and replaces each user-defined reference with the id of
        /// the target object that has the same category and name. The list is changed in place and
        /// returned. Example: a token naming P with source id 503, when the target map holds
        /// "C|P|B.apj" as 507, becomes a token with id 507.
        /// </summary>
        private IList<Interface.FormulaToken> ValidateFormulaReturnAdjustedFormula(
            ABIFormulaNamespace fns
            , IList<Interface.FormulaToken> list
            , Hashtable htIds
            , string ipKey)
        {
            string[] keys = ipKey.Split(new char[] { '|' });
            for (int i = 0; i < list.Count; i++)
            {
                Interface.FormulaToken tok = list[i];
                if (tok.RefId.HasValue)
                {
                    // Kept only for the error message, so the missing object is reported by its
                    // three-digit display id.
                    int modRefId = tok.RefId.Value % 1000;
                    if (Solrotec.ReservePro.Services.XEngine.IsUserDefined(tok.RefId.Value))
                    {
                        Interface.DataObjectCategory cat = tok.Category;
                        // Tokens without a category take it from the source namespace's data item.
                        if (cat == Interface.DataObjectCategory.None)
                        {
                            cat = fns.GetDataItem(tok.RefId.Value).Category;
                        }
                        // The token's User value serves as the name, matching the name part of the
                        // map keys.
                        string tempKey = string.Format("{0}|{1}|{2}", cat, tok.User, keys[2]);
                        if (htIds[tempKey] == null)
                        {
                            // The missing reference is described from the source project, since
                            // the target does not contain it.
                            ABCatalogItem nonValidTarget=_sourceProject.GetSourceTable(tok.RefId.Value);
                            throw new ApplicationException(string.Format(_FAILED_COLON + "Target file is missing {0} UDO:{1}-{2}.", nonValidTarget.DataObjectType,modRefId,nonValidTarget.Name));
                        }
                        int refId = Int32.Parse(htIds[tempKey].ToString());
                        // Tokens that already carry the target id are left unchanged.
                        if (tok.RefId != refId)
                        {
                            list[i] = new Interface.FormulaToken(tok.User, refId, cat);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Walks the inner exception chain recursively, adding " | message" for each level, and
        /// returns an empty string at the end of the chain.
        /// </summary>
        private string FormatInnerMessages(Exception exception)
        {
            if (exception != null && !string.IsNullOrWhiteSpace(exception.ToString()))
            {
                return " | " + exception.Message + this.FormatInnerMessages(exception.InnerException);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the source's display id when the target does not use it yet; otherwise returns
        /// the lowest free value from 501 to 999. Ids are matched on their seventh to ninth digits,
        /// so they need at least nine digits. Example: with 501 and 502 already in use, a request
        /// for "501" returns 503, while a request for "504" returns 504.
        /// </summary>
        private int GetNextId(IEnumerable<ABCatalogItem> children, string currentId)
        {
            var child = children.Where(c => c.Id.ToString().Substring(6, 3) == currentId).FirstOrDefault();
            if ((children.Count() == 0) || (child == null))
            {
                return Int32.Parse(currentId);
            }

            // Every value from 501 to 999 is tried in turn; if all are in use the method throws.
            for (int i = 501; i < 1000; i++)
            {
                child = children.Where(c => c.Id.ToString().Substring(6, 3) == i.ToString()).FirstOrDefault();
                if (child == null)
                {
                    return i;
                }
            }
            throw new InvalidOperationException("run out of UDO Ids");
        }

        /// <summary>
        /// Reads the source method definition and returns a new definition with the same name,
        /// short name, ultimate index, type and columns, but with the id set to nextId.
        /// </summary>
        private ABMethodDefinition GetDefinition(Solrotec.ReservePro.ObjectModel.Project srcProj, int id, int nextId)
        {
            ABMethodDefinition def = _sourceProject.GetMethodDefinition(id);
            return (new ABMethodDefinition
            {
                Name = def.Name,
                ShortName = def.ShortName,
                Id = nextId,
                UltimateIndex = def.UltimateIndex,
                MethodType = def.MethodType,
                Columns = def.Columns
            });
        }

        /// <summary>
        /// Clears the rows but keeps the table, so the log grid stays bound to the same view.
        /// </summary>
        private void btnClearLog_Click(object sender, RoutedEventArgs e)
        {
            if (this._dt != null)
            {
                if (this._dt.Rows != null)
                {
                    _dt.Rows.Clear();
                }

            }
        }

        /// <summary>
        /// The flag stops the next selection change from removing a checkmark.
        /// </summary>
        private void grdProjects_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            sorting = true;
        }
    }
}
