/*
 * Previews a comma-separated file in a grid and lets the user tag each column as a class field,
 * data field, exposure date, development date or none, and mark data fields as incremental or
 * cumulative. The tags then become a record definition used to upload the whole file through the
 * external data manager. PopulateGrid has to run first, because it fills DataColumns, and every
 * command reads or writes those columns. The tagging commands change the selected columns and
 * re-raise CanExecuteChanged on the commands whose conditions depend on them. ImportDataCommand
 * turns on only when the tags form a complete definition and an as-of date is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Solrotec.Data.Interfaces;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Belnevan.Client.Common;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using MessageBox = Belnevan.Client.Common.MessageBox;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ImportDataFromFileViewModel : BindableBase
    {
        private DataTable _dataSource;
        private ObservableCollection<ColumnViewModel> _columns;
        /// <summary>
        /// Set by PopulateGrid and passed in full by UploadFile to the create or import call, so
        /// the whole file is uploaded and not just the preview rows.
        /// </summary>
        private string _filename;
        // A comma followed by an even number of double quotes, so one outside any quoted field.
        private const string CsvFieldSeparator = ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)";

        /// <summary>
        /// Resolved once in the constructor; its DataSources collection is the same instance
        /// exposed as Datasets, so names checked in UploadFile reflect its latest Refresh.
        /// </summary>
        private readonly ExternalDataManager externalDataManager ;

        public DelegateCommand SetClassFieldCommand { get; private set; }
        public DelegateCommand SetDataFieldCommand { get; private set; }
        public DelegateCommand SetExpDateFieldCommand { get; private set; }
        public DelegateCommand SetDevDateFieldCommand { get; private set; }
        public DelegateCommand SetFieldToNoneCommand { get; private set; }
        public DelegateCommand SetDataIncrementalCommand { get; private set; }
        public DelegateCommand SetDataCumulativeCommand { get; private set; }
        public DelegateCommand ImportDataCommand { get; private set; }
        public InteractionRequest<Notification> CloseViewRequest { get; private set; }

        public DataTable DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    OnPropertyChanged(() => DataSource);
                }
            }
        }

        public ObservableCollection<ColumnViewModel> DataColumns
        {
            get
            {
                return _columns;
            }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    OnPropertyChanged(() => DataColumns);
                }
            }
        }

        public ObservableCollection<DataSourceRef> Datasets { get; set; }
        /// <summary>
        /// The first line is taken as the header and at most 100 more lines are read for preview; a
        /// 250-line file gives a 100-row table. An empty file gives a null header, which
        /// Regex.Split rejects with an exception.
        /// </summary>
        public void PopulateGrid(string filename)
        {
            _filename = filename;
            DataTable table = null;
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (FileStream fStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sReader = new StreamReader(fStream))
                {
                    string line = sReader.ReadLine();
                    table = CreateTable(line);
                    for (int i = 0; i < 100; i++)
                    {
                        if (sReader.EndOfStream)
                        {
                            break;
                        }

                        // A line with fewer fields than the header leaves the remaining columns of
                        // that row at their default value. Quote characters are not stripped, so
                        // they stay in the cell text.
                        line = sReader.ReadLine();
                        // A comma inside double quotes stays in its field; a line with more fields
                        // than the header throws.
                        table.Rows.Add(Regex.Split(line, CsvFieldSeparator));
                    }
                }

                DataSource = table;
                // One ColumnViewModel per table column, keyed by name and ordinal; calling
                // PopulateGrid again replaces the whole collection and its handlers.
                DataColumns = new ObservableCollection<ColumnViewModel>(table.Columns.Cast<DataColumn>().Select(c => new ColumnViewModel(c.ColumnName, c.Ordinal)));

                DataColumns.ToList().ForEach(c =>
                {
                    // Selection drives the can-execute checks of the tagging commands through
                    // Selected, so each command has to be re-queried on every selection change.
                    // ImportDataCommand is left alone because it depends on column types, not on
                    // selection.
                    c.IsSelectedChanged += (a, b) =>
                    {
                        SetClassFieldCommand.RaiseCanExecuteChanged();
                        SetDataFieldCommand.RaiseCanExecuteChanged();
                        SetExpDateFieldCommand.RaiseCanExecuteChanged();
                        SetDevDateFieldCommand.RaiseCanExecuteChanged();
                        SetFieldToNoneCommand.RaiseCanExecuteChanged();
                        RefreshIncrementalCumulativeCommands();
                    };
                });
            }
        }
        
        string _datasourceName;
        public string DataSourceName
        {
            get
            {
                return _datasourceName;
            }
            set
            {
                if (_datasourceName != value)
                {
                    _datasourceName = value;
                    OnPropertyChanged(() => this.DataSourceName);
                }
            }
        }

        DateTime? _asOfDate;
        public DateTime? AsOfDate
        {
            get
            {
                return _asOfDate;
            }
            set
            {
                if (_asOfDate != value)
                {
                    _asOfDate = value;
                    OnPropertyChanged(() => this.AsOfDate);
                    // The as-of date is one of the import conditions, and UploadFile reads
                    // AsOfDate.Value, which relies on that condition having held.
                    ImportDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ImportDataFromFileViewModel()
        {
            externalDataManager = ServiceLocator.Current.GetInstance<ExternalDataManager>();
            Datasets = externalDataManager.DataSources;
            externalDataManager.Refresh();
            // When a data source is added while no name has been entered, the first new item's
            // name fills DataSourceName, so the default target is an existing source.
            Datasets.CollectionChanged += (s, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && string.IsNullOrEmpty(DataSourceName))
                {
                    DataSourceName = ((DataSourceRef)e.NewItems[0]).Name;
                }
            };

            // commands
            SetClassFieldCommand = new DelegateCommand(() =>
            {
                // Each of the five tagging commands is enabled whenever at least one column is
                // selected, because Selected with an always-true predicate only checks for a
                // selection.
                SetSelectedColumns((c) => c.ColumnType = ColumnTypeEnum.ClassField);
            }, () => 
                Selected(_ => true)
            );

            SetDataFieldCommand = new DelegateCommand(() =>
            {
                SetSelectedColumns((c) => c.ColumnType = ColumnTypeEnum.DataField);
            }, () => 
                Selected(_ => true)
            );

            SetExpDateFieldCommand = new DelegateCommand(() =>
            {
                SetSelectedColumns((c) => c.ColumnType = ColumnTypeEnum.ExposureDate);
            }, () => 
                Selected(_ => true)
            );

            SetDevDateFieldCommand = new DelegateCommand(() =>
            {
                SetSelectedColumns((c) => c.ColumnType = ColumnTypeEnum.DevelopmentDate);
            }, () =>
                Selected(_ => true)
            );

            SetFieldToNoneCommand = new DelegateCommand(() =>
            {
                SetSelectedColumns((c) => c.ColumnType = ColumnTypeEnum.None);
            }, () => 
                Selected(_ => true)
            );

            SetDataIncrementalCommand = new DelegateCommand(() =>
            {
                // Enabled only if every selected column is a data field and at least one of them
                // is cumulative. With two selected data fields, one cumulative and one not, both
                // this command and the cumulative one are enabled.
                SetSelectedColumns((c) => c.IsCumulative = false);
            }, () => 
                Selected(c => c.ColumnType == ColumnTypeEnum.DataField)
                && Selected(c => c.IsCumulative == true, bAll: false)
            );

            SetDataCumulativeCommand = new DelegateCommand(() =>
            {
                SetSelectedColumns((c) => c.IsCumulative = true);
            }, () => 
                Selected(c => c.ColumnType == ColumnTypeEnum.DataField)
                && Selected(c => c.IsCumulative == false, bAll: false)
            );

            ImportDataCommand = new DelegateCommand(async () =>
            {
                await UploadFile();
            }, () =>
            {
                if (DataColumns != null)
                {
                    // Exactly one exposure date and exactly one development date are required
                    // because GetRecordDefinition reads them with Single(). Class and data fields
                    // need at least one each.
                    var okExpDate = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.ExposureDate).Count() == 1;
                    var okDevDate = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.DevelopmentDate).Count() == 1;
                    var okClassField = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.ClassField).Count() > 0;
                    var okDataField = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.DataField).Count() > 0;
                    var okAsOfDate = this.AsOfDate != null;
                    return okExpDate && okDevDate && okClassField && okDataField && okAsOfDate;
                }
                else
                {
                    return false;
                }
            });

            CloseViewRequest = new InteractionRequest<Notification>();
        }
        
        
        /// <summary>
        /// Closes the view before uploading, so later errors are shown in a message box instead of
        /// in this view. The record definition and file name are also stored on the project
        /// controller before the upload starts.
        /// </summary>
        private async Task UploadFile()
        {
            try
            {
                // call the interaction request
                this.CloseViewRequest.Raise(new Notification());

                // start spinner
                IDialogService dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
                ProjectController projectController = ServiceLocator.Current.GetInstance<ProjectController>();
                var recdef = GetRecordDefinition();
                projectController.CurrentRecordDefintion = recdef;
                projectController.CurrentCSVFileName = this._filename;

                DataSourceRef dataSrcRef = null;
                // The entered name is compared with exact string equality. A match means the file
                // is imported into that existing source; otherwise a new source with this name is
                // created.
                if (Datasets.Select(d => d.Name).Contains(DataSourceName))
                {
                    dataSrcRef = externalDataManager.DataSources.Where(d => d.Name == DataSourceName).FirstOrDefault();
                }

                // The spinner stays up until the using block disposes it. It is passed as the
                // progress sink only if it implements IProgress<string>; otherwise the as-cast
                // passes null.
                using (var waitDlg = await dialogService.StartSpinning())
                {
                    var dataSource = this.externalDataManager.Current;
                    if (dataSrcRef == null)
                    {
                        await dataSource.CreateAsync(_filename, DataSourceName, recdef, AsOfDate.Value, waitDlg as IProgress<string>);
                    }
                    else
                    {
                        await dataSource.ImportAsync(_filename, dataSrcRef.Ref, recdef, AsOfDate.Value, waitDlg as IProgress<string>);
                    };
                    // Refreshed as the constructor does, so the source just created (or its as-of
                    // date just added) is listed; Map Measures and Refresh Triangles take the first
                    // source listed, at its newest as-of date.
                    await externalDataManager.Refresh();
                }

                // Success is reported silently as a status message, while any exception above is
                // logged with its full text and shown to the user by its message only.
                ErrorHandler.Report("File uploaded successfully", null, ErrorHandler.ReportType.Silent, "Status");
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "UploadFile");
                MessageBox.Show("Cannot upload this file: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the definition purely from column tags. Single() throws unless exactly one column
        /// carries each date tag, which ImportDataCommand's condition ensures before UploadFile can
        /// run.
        /// </summary>
        private RecordDefinition GetRecordDefinition()
        {
            RecordDefinition ret = new RecordDefinition();

            var expdate = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.ExposureDate).Single();
            // The exposure date is the only entry in DateFields; its period, format and delimiter
            // come from the column view model through casts.
            ret.DateFields = new PeriodField[] { new PeriodField() { 
                    Name = expdate.DisplayName,
                    PeriodType = (DatePeriodUnit) expdate.Period,
                    Format = expdate.Format,
                    Delimiter = (string)expdate.Delimiter
                } 
            };

            var devdate = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.DevelopmentDate).Single();
            ret.DevelopmentDate = new PeriodField()
            {
                Name = devdate.DisplayName,
                PeriodType = (DatePeriodUnit)devdate.Period,
                Format = devdate.Format,
                Delimiter = (string)devdate.Delimiter
            };

            // Class and data fields keep the grid's column order, and each data field's
            // Incremental flag is the inverse of the column's cumulative mark.
            ret.ClassFields = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.ClassField).Select(c => new ClassField(){ Name = c.DisplayName }).ToArray();
            ret.DataFields = DataColumns.Where(c => c.ColumnType == ColumnTypeEnum.DataField).Select(c => new DataField(){ Name = c.DisplayName, Incremental = !c.IsCumulative}).ToArray();
            return ret;
        }

        /// <summary>
        /// Both commands depend on column types and cumulative marks, so they are re-queried after
        /// selection changes and after any tagging.
        /// </summary>
        private void RefreshIncrementalCumulativeCommands()
        {
            SetDataIncrementalCommand.RaiseCanExecuteChanged();
            SetDataCumulativeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determine whether some/all selected columns match the specified condition.
        /// </summary>
        /// <param name="predicate">An expression which checks whether the column has the type we expect.</param>
        /// <param name="bAll">If <c>true</c> all of the selected rows should match the condition.</param>
        /// <returns><c>true</c> if selected columns do match, <c>false</c> if we selected none, or some or all don't match.</returns>
        private bool Selected(Func<ColumnViewModel, bool> predicate, bool bAll = true)
        {
            if (DataColumns != null)
            {
                var selectedColumns = DataColumns.Where(c => c.IsSelected);
                // With no columns selected the result is false whatever bAll is. With bAll false,
                // one matching selected column is enough.
                return selectedColumns.Count() > 0 && ((bAll && selectedColumns.All(c => predicate.Invoke(c))) || (!bAll && selectedColumns.Any(c => predicate.Invoke(c))));
            }
            else { return false; }
        }

        /// <summary>
        /// Throws if called before PopulateGrid, since DataColumns is still null. The tagging
        /// commands can't run then, because Selected returns false.
        /// </summary>
        private void SetSelectedColumns(Action<ColumnViewModel> setAction)
        {
            foreach (var c in DataColumns.Where(c => c.IsSelected))
            {
                setAction.Invoke(c);
            }

            // Changing a type or cumulative mark can switch the incremental/cumulative pair and
            // the import command, so their can-execute state is refreshed after the loop.
            RefreshIncrementalCumulativeCommands();

            this.ImportDataCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Every column is typed as string, and the header is split with the same quote-aware
        /// pattern as the data lines. Two identical header names make Columns.Add throw a
        /// DuplicateNameException.
        /// </summary>
        private DataTable CreateTable(string headers)
        {
            DataTable table = new DataTable();
            foreach (var h in Regex.Split(headers, CsvFieldSeparator))
            {
                table.Columns.Add(new DataColumn(h, typeof(string)));
            }

            return table;
        }
    }
}
