/*
 * A view model for a chart's style manager that keeps its own list of style adapters filled from
 * the chart's styles repository. The user edits that list through a selection cursor and can
 * apply, copy, delete, import or export styles. Those edits reach the repository only when
 * UpdateStylesBack runs, and UpdateStyles reloads the list from the repository. BackupStyles and
 * RestoreStyles take a snapshot and roll back to it. A subscription to the repository's
 * SelectedStyle keeps the chart's style in step with it.
 */
using Microsoft.Win32;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Controls.GraphStyleManager.ViewModel
{
    internal class GraphStyleManagerVM : BindableBase, IGraphStyleManager
    {
        private readonly DelegateCommand _applySelectedCommand;

        private readonly DelegateCommand _copySelectedCommand;

        private readonly DelegateCommand _deleteSelectedCommand;

        private readonly DelegateCommand _importStyleCommand;

        private readonly DelegateCommand _exportStyleCommand;

        /// <summary>
        /// Snapshot made by BackupStyles and used by RestoreStyles. It stays null until
        /// BackupStyles runs, so a backup must come before any restore.
        /// </summary>
        private IList<IStyleConfigModelAdapter> _stash;

        /// <summary>
        /// Id of the chart's style at backup time, so RestoreStyles can select it again.
        /// RestoreStyles sets it to -1 afterwards.
        /// </summary>
        private int _stashCurrentStyleId;

        private bool _showRowFormats = true;

        /// <summary>
        /// The style highlighted in the manager, which can differ from the one applied to the
        /// chart. The apply, copy, delete, import and export commands all act on it.
        /// </summary>
        private IStyleConfigModelAdapter _selectionCursorStyle;

        /// <summary>
        /// Working list bound to the UI. The repository's list changes only through
        /// UpdateStylesBack.
        /// </summary>
        private readonly NotifyCollection<IStyleConfigModelAdapter> _styles;

        private IStylesRepository _stylesRepository;

        /// <summary>
        /// Subscription to the repository's SelectedStyle. It is disposed when the repository is
        /// replaced, so an old repository stops driving the chart.
        /// </summary>
        private IDisposable _repoSubscription;

        public ICommand ApplySelectedCommand => _applySelectedCommand;

        public ICommand CopySelectedCommand => _copySelectedCommand;

        public ICommand DeleteSelectedCommand => _deleteSelectedCommand;

        public ICommand ImportStyleCommand => _importStyleCommand;

        public ICommand ExportStyleCommand => _exportStyleCommand;

        /// <summary>
        /// Each get builds a new list.
        /// </summary>
        public IEnumerable<string> FontStyleList => new List<string>
        {
            "Regular",
            "Bold",
            "Italic"
        };

        public IEnumerable<int> FontSizeList => new List<int>
        {
            8,
            9,
            10,
            11,
            12,
            14,
            16,
            18,
            20,
            22,
            24
        };

        /// <summary>
        /// "Not Set" comes first. The other entries are custom date format patterns.
        /// </summary>
        public IEnumerable<string> RowFormatsList => new List<string>
        {
            "Not Set",
            "MM-dd-yyyy",
            "MM-dd-yy",
            "dd-MM-yyyy",
            "dd-MM-yy",
            "MM-yyyy",
            "MM-yy",
            "yyyy",
            "yy"
        };

        /// <summary>
        /// The value lives on the chart instance, so setting it restyles the chart. Change
        /// notification is raised only when the reference actually changes.
        /// </summary>
        public IStyleConfigModelAdapter CurrentChartStyle
        {
            get
            {
                return ChartInstance.StyleConfig;
            }
            set
            {
                if (ChartInstance.StyleConfig != value)
                {
                    ChartInstance.StyleConfig = value;
                    OnPropertyChanged("CurrentChartStyle");
                }
            }
        }

        public IStyleConfigModelAdapter SelectionCursorStyle
        {
            get
            {
                return _selectionCursorStyle;
            }
            set
            {
                SetProperty(ref _selectionCursorStyle, value, "SelectionCursorStyle");
                // Commands re-check their null and Id 0 conditions, so buttons enable or disable
                // as the cursor moves.
                _applySelectedCommand.RaiseCanExecuteChanged();
                _copySelectedCommand.RaiseCanExecuteChanged();
                _deleteSelectedCommand.RaiseCanExecuteChanged();
            }
        }

        public IList<IStyleConfigModelAdapter> Styles => _styles;

        public IStylesRepository StylesRepository
        {
            get
            {
                return _stylesRepository;
            }
            set
            {
                // The old subscription is disposed before the new repository is stored and
                // subscribed, so only one repository is ever watched.
                _repoSubscription?.Dispose();
                SetProperty(ref _stylesRepository, value, "StylesRepository");
                _repoSubscription = NotifyPropertyChangedEx.WhenPropertyChanged(_stylesRepository, "SelectedStyle", delegate
                {
                    CurrentChartStyle = _stylesRepository.SelectedStyle;
                });
            }
        }

        public IChartBaseVM ChartInstance { get; }

        public IStyleConfigModelAdapter Default { get; set; }

        /// <summary>
        /// Each get enumerates the installed font families again and sorts them by name.
        /// </summary>
        public IEnumerable<string> FontFamilyList => new InstalledFontCollection().Families.Select((System.Drawing.FontFamily a) => a.Name).OrderBy((string a) => a).ToList();

        public bool ShowRowFormats
        {
            get
            {
                return _showRowFormats;
            }
            set
            {
                SetProperty(ref _showRowFormats, value, "ShowRowFormats");
            }
        }

        public GraphStyleManagerVM(IChartBaseVM chartInstance)
        {
            ChartInstance = chartInstance;
            StylesRepository = chartInstance?.DisplaySettings?.Styles;
            _applySelectedCommand = new DelegateCommand(ApplySelected, CanApplySelected);
            _copySelectedCommand = new DelegateCommand(CopySelected, CanCopySelected);
            _deleteSelectedCommand = new DelegateCommand(DeleteSelected, CanDeleteSelected);
            _importStyleCommand = new DelegateCommand(ImportStyle, CanImportStyle);
            _exportStyleCommand = new DelegateCommand(ExportStyle, CanExportStyle);
            _styles = new NotifyCollection<IStyleConfigModelAdapter>();
            if (StylesRepository?.Styles != null)
            {
                _styles.AddRange(StylesRepository.Styles);
            }
            // Id 0 marks the built-in default. CanDeleteSelected refuses to delete it, and
            // ImportStyle renames it "Default".
            Default = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == 0);
            // Matching is by Entry.Id. If the repository's selected id is not in the list, this
            // falls back to Default.
            CurrentChartStyle = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == StylesRepository.SelectedStyle.Entry.Id) ?? Default;
            SelectionCursorStyle = CurrentChartStyle;
        }

        /// <summary>
        /// Replaces the working list with the repository's styles and reselects as the constructor
        /// does. With no repository or style list it returns without changing anything.
        /// </summary>
        public void UpdateStyles()
        {
            if (StylesRepository?.Styles == null)
            {
                return;
            }
            Styles.Clear();
            foreach (IStyleConfigModelAdapter style in StylesRepository?.Styles)
            {
                Styles.Add(style);
            }
            Default = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == 0);
            CurrentChartStyle = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == StylesRepository.SelectedStyle.Entry.Id) ?? Default;
            SelectionCursorStyle = CurrentChartStyle;
        }

        /// <summary>
        /// Syncs by Entry.Id, not by reference. Example: repository ids {0,1,2} and local ids
        /// {0,2,5} remove 1, copy local 0 and 2 into the repository's entries, and append 5.
        /// </summary>
        public void UpdateStylesBack()
        {
            List<IStyleConfigModelAdapter> toRemove = (from x in StylesRepository.Styles
                                                   where Styles.All((IStyleConfigModelAdapter y) => y.Entry.Id != x.Entry.Id)
                                                   select x).ToList();
            List<IStyleConfigModelAdapter> toAdd = (from x in Styles
                                                    where StylesRepository.Styles.All((IStyleConfigModelAdapter y) => y.Entry.Id != x.Entry.Id)
                                                    select x).ToList();
            foreach (IStyleConfigModelAdapter style in toRemove)
            {
                StylesRepository.Styles.Remove(style);
            }
            // For ids present in both lists, the repository keeps its own object and has its
            // fields overwritten with CopyFrom, ids included. References already held to that
            // object stay valid.
            foreach (IStyleConfigModelAdapter item in from x in Styles
                                                      where StylesRepository.Styles.Any((IStyleConfigModelAdapter y) => y.Entry.Id == x.Entry.Id)
                                                      select x)
            {
                StylesRepository.Styles.First((IStyleConfigModelAdapter i) => i.Entry.Id == item.Entry.Id).Entry.CopyFrom(item.Entry, skipIds: false);
            }
            // New styles are appended after the update loop, so they are not copied onto
            // themselves.
            StylesRepository.Styles.AddRange(toAdd);
        }

        private bool CanExportStyle()
        {
            return SelectionCursorStyle != null;
        }

        /// <summary>
        /// Writes the selected style's Export() text to the chosen file, with the style's name as
        /// the suggested file name. Cancelling writes nothing.
        /// </summary>
        private void ExportStyle()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "JSON Files (.json)|*.json",
                FilterIndex = 0,
                AddExtension = true,
                Title = "Arius style Export",
                FileName = SelectionCursorStyle.Entry.Name
            };
            bool? dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                File.WriteAllText(path: saveFileDialog.FileName, contents: SelectionCursorStyle.Export());
            }
        }

        private bool CanImportStyle()
        {
            return SelectionCursorStyle != null;
        }

        /// <summary>
        /// Overwrites the selected style in place with the file's contents; it does not add a new
        /// style. Cancelling leaves the style untouched.
        /// </summary>
        private void ImportStyle()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "JSON Files (.json)|*.json",
                FilterIndex = 0,
                AddExtension = true,
                Title = "Select file for style import"
            };
            bool? dialogResult = openFileDialog.ShowDialog();
            if (dialogResult != true)
            {
                return;
            }
            using (StreamReader sr = new StreamReader(openFileDialog.FileName))
            {
                string contents = sr.ReadToEnd();
                SelectionCursorStyle.Import(contents);
                // An imported entry with Id 0 is forced back to the name "Default".
                if (SelectionCursorStyle.Entry.Id == 0)
                {
                    SelectionCursorStyle.Entry.Name = "Default";
                }
                SelectionCursorStyle.Entry.CopyFrom(SelectionCursorStyle.Entry, skipIds: false);
                // The reference has not changed, so the notification is raised explicitly for
                // bindings to reread the fields updated in place.
                OnPropertyChanged(() => SelectionCursorStyle);
            }
        }

        /// <summary>
        /// Builds a new adapter over each style's SourceModel and records the chart's current style
        /// id for RestoreStyles.
        /// </summary>
        public void BackupStyles()
        {
            _stash = new NotifyCollection<IStyleConfigModelAdapter>();
            _stashCurrentStyleId = CurrentChartStyle.Entry.Id;
            foreach (IStyleConfigModelAdapter style in Styles)
            {
                _stash.Add(new StyleConfigModelAdapter(style.SourceModel));
            }
        }

        /// <summary>
        /// Example: backup ids {0,1}, then the user copies a style (id 3) and deletes 1. Restore
        /// removes 3, copies the backed-up 0 into the existing 0, and re-adds the backup adapter
        /// for 1.
        /// </summary>
        public void RestoreStyles()
        {
            // ToList materialises the matches first, because Styles is modified inside the loop.
            foreach (IStyleConfigModelAdapter item in (from s in Styles
                                                       where _stash.All((IStyleConfigModelAdapter x) => x.Entry.Id != s.Entry.Id)
                                                       select s).ToList())
            {
                Styles.Remove(item);
            }
            foreach (IStyleConfigModelAdapter backup in _stash)
            {
                IStyleConfigModelAdapter current = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == backup.Entry.Id);
                if (current != null)
                {
                    current.Entry.CopyFrom(backup.Entry, skipIds: false);
                }
                else
                {
                    Styles.Add(backup);
                }
            }
            // Reselects the style that was current at backup, or null if that id is no longer
            // present. The snapshot is cleared, so each restore needs a new BackupStyles.
            CurrentChartStyle = Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == _stashCurrentStyleId);
            _stash.Clear();
            _stashCurrentStyleId = -1;
        }

        /// <summary>
        /// Sets both the chart and the repository selection. If the repository subscription then
        /// fires, the CurrentChartStyle setter sees the same reference and does nothing.
        /// </summary>
        public void ApplySelected()
        {
            CurrentChartStyle = SelectionCursorStyle;
            StylesRepository.SelectedStyle = SelectionCursorStyle;
        }

        /// <summary>
        /// Finds the first free name. Example: "Blue" gives "Blue - Copy"; if that exists it tries
        /// "Blue - Copy2", "Blue - Copy3" and so on, with no space before the number. The clone
        /// goes only into the working list and becomes the selection.
        /// </summary>
        public void CopySelected()
        {
            string name = SelectionCursorStyle.Entry.Name + " - Copy";
            if (Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Name == name) != null)
            {
                int copy;
                for (copy = 2; Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Name == name + copy) != null; copy++)
                {
                }
                name += copy;
            }
            IStyleConfigModelAdapter clone = SelectionCursorStyle.Clone();
            clone.Entry.Name = name;
            Styles.Add(clone);
            SelectionCursorStyle = clone;
        }

        /// <summary>
        /// Removes the style from the working list only. If it was the chart's style, the chart
        /// falls back to Default, and the repository selection falls back to the Id 0 entry found
        /// in the repository's own list, which can differ from the working list.
        /// </summary>
        public void DeleteSelected()
        {
            if (CurrentChartStyle == SelectionCursorStyle)
            {
                Styles.Remove(SelectionCursorStyle);
                CurrentChartStyle = Default;
                SelectionCursorStyle = Default;
                StylesRepository.SelectedStyle = StylesRepository.Styles.FirstOrDefault((IStyleConfigModelAdapter a) => a.Entry.Id == 0);
            }
            else
            {
                Styles.Remove(SelectionCursorStyle);
                SelectionCursorStyle = Default;
            }
        }

        public bool CanApplySelected()
        {
            return SelectionCursorStyle != null;
        }

        public bool CanCopySelected()
        {
            return SelectionCursorStyle != null;
        }

        /// <summary>
        /// Blocking deletion of Id 0 keeps Default available as the fallback used by DeleteSelected
        /// and UpdateStyles.
        /// </summary>
        public bool CanDeleteSelected()
        {
            return SelectionCursorStyle != null && SelectionCursorStyle.Entry.Id != 0;
        }
    }
}
