using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Editor of one compilation (the create/edit compilation dialog). It works on a copy: the
    /// compilation, or a new one added to the project's compilations, changes only on
    /// CommitChanges.
    /// The inputs are simulation CSV files or other compilations. A weighted average weighs them
    /// per exposure period: Weights has a row per exposure period, the premiums in column 0 and
    /// the weights of input i in column i + 1. A sum aggregates them with CorrelationMatrix (a row
    /// and column per input) and DOFreedom. New inputs get weight 1 and no correlation.
    /// </summary>
    public class CompilationCreateEditVM : BindableBase
    {
        private readonly ProjectViewModel _pvm;
        private readonly CompilationModel _compilation;
        private readonly List<string> _inputs;
        private string _name;
        private string _description;
        private string _outputIterations;
        private CompilationType _compilationType;
        private int _doFreedom;
        private double[,] _weights;
        private double[,] _correlationMatrix;

        public CompilationCreateEditVM(ProjectViewModel pvm)
            : this(pvm, null)
        {
        }

        public CompilationCreateEditVM(ProjectViewModel pvm, CompilationModel compilation)
        {
            _pvm = pvm;
            _compilation = compilation;
            var source = compilation ?? new CompilationModel();
            int rows = pvm.Settings.nExpoPeriods;
            source.AdjustNumRows(rows);

            _name = source.Name;
            _description = source.Description;
            _outputIterations = source.OutputIterations.ToString("N0", CultureInfo.CurrentCulture);
            _compilationType = source.CompilationType;
            _doFreedom = source.DOFreedom;
            _inputs = (source.CsvFiles ?? new string[0]).ToList();

            int n = _inputs.Count;
            _weights = new double[rows, n + 1];
            for (int r = 0; r < rows; r++)
            {
                _weights[r, 0] = source.Premiums != null && r < source.Premiums.Length ? source.Premiums[r] : double.NaN;
                for (int i = 0; i < n; i++)
                {
                    var column = source.WeightColumns?[i];
                    _weights[r, i + 1] = column != null && r < column.Length ? column[r] : 1.0;
                }
            }

            _correlationMatrix = Identity(n);
            var corr = source.CorrelationMatrix;
            for (int r = 0; corr != null && r < Math.Min(n, corr.GetLength(0)); r++)
                for (int c = 0; c < Math.Min(n, corr.GetLength(1)); c++)
                    _correlationMatrix[r, c] = corr[r, c];
        }

        public bool IsNew => _compilation == null;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// The number of simulation iterations of the result, as typed.
        /// </summary>
        public string OutputIterations
        {
            get { return _outputIterations; }
            set { SetProperty(ref _outputIterations, value); }
        }

        public CompilationType CompilationType
        {
            get { return _compilationType; }
            set { SetProperty(ref _compilationType, value); }
        }

        public IEnumerable<CompilationType> CompilationTypes => Enum.GetValues(typeof(CompilationType)).Cast<CompilationType>();

        public int DOFreedom
        {
            get { return _doFreedom; }
            set { SetProperty(ref _doFreedom, value); }
        }

        /// <summary>
        /// The inputs as stored in the compilation: CSV paths (with their short names) or
        /// compilation references.
        /// </summary>
        public IReadOnlyList<string> CsvFiles => _inputs;

        /// <summary>
        /// The readable names of the inputs: a short name or compilation name where there is one,
        /// else the file name.
        /// </summary>
        public string[] InputNames => _inputs.Select(DisplayName).ToArray();

        public string[] RowHeaders
        {
            get
            {
                int rows = _weights.GetLength(0);
                var labels = _pvm.Segments != null && _pvm.Segments.Count > 0 ? _pvm.GetExposurePeriodLabels() : new string[0];
                return Enumerable.Range(0, rows).Select(r => r < labels.Length ? labels[r] : (r + 1).ToString(CultureInfo.CurrentCulture)).ToArray();
            }
        }

        public string[] WeightColumnHeaders => new[] { "Premiums" }.Concat(InputNames).ToArray();

        public double[,] Weights => _weights;

        public double[,] CorrelationMatrix => _correlationMatrix;

        /// <summary>
        /// The compilations this one may take as an input: those that run before it.
        /// </summary>
        public IEnumerable<AddCompilationReference> AvailableCompilations
        {
            get
            {
                var compilations = _pvm.Compilations;
                int end = _compilation == null ? compilations.Count : compilations.IndexOf(_compilation);
                if (end < 0)
                    end = compilations.Count;
                return compilations.Take(end).Select(c => new AddCompilationReference(c, this)).ToList();
            }
        }

        public void AddCSVFiles(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                AddInput(CompilationModel.CreateCsvName(fileName, null));
            }
        }

        /// <summary>
        /// Takes the results of another compilation as an input, once.
        /// </summary>
        public void AddCompilation(CompilationModel compilation)
        {
            if (compilation == _compilation || _inputs.Any(i => CompilationModel.TryParseUniqueName(i, out Guid guid) && guid == compilation.Guid))
                return;
            AddInput(compilation.GetUniqueNameAndCompilationName());
        }

        /// <summary>
        /// Removes the inputs of the data columns first to last of the table the compilation type
        /// shows: the weights table (whose column 0, the premiums, cannot be removed) or the
        /// correlation matrix. False when the range holds a column that is no input.
        /// </summary>
        public bool RemoveCSVFiles(int first, int last)
        {
            int offset = CompilationType == CompilationType.WeightedAverage ? 1 : 0;
            int from = first - offset, to = last - offset;
            if (from < 0 || to < from || to >= _inputs.Count)
                return false;

            var kept = Enumerable.Range(0, _inputs.Count).Where(i => i < from || i > to).ToList();
            var weights = new double[_weights.GetLength(0), kept.Count + 1];
            var correlation = new double[kept.Count, kept.Count];
            for (int k = 0; k < kept.Count; k++)
            {
                for (int r = 0; r < weights.GetLength(0); r++)
                    weights[r, k + 1] = _weights[r, kept[k] + 1];
                for (int j = 0; j < kept.Count; j++)
                    correlation[k, j] = _correlationMatrix[kept[k], kept[j]];
            }
            for (int r = 0; r < weights.GetLength(0); r++)
                weights[r, 0] = _weights[r, 0];

            _inputs.RemoveRange(from, to - from + 1);
            _weights = weights;
            _correlationMatrix = correlation;
            RaiseInputsChanged();
            return true;
        }

        /// <summary>
        /// Input CSV file index as stored, with its short name ("ShortName: X;path"), which the
        /// edit dialog splits; null for a compilation reference or an index that names no input.
        /// </summary>
        public string GetCSVFile(int index)
        {
            if (index < 0 || index >= _inputs.Count || CompilationModel.IsCompilationReferenceName(_inputs[index]))
                return null;
            return _inputs[index];
        }

        public void SetCSVFile(int index, string path, string abbreviatedName)
        {
            _inputs[index] = CompilationModel.CreateCsvName(path, abbreviatedName);
            RaiseInputsChanged();
        }

        /// <summary>
        /// Called once the compilation type has changed: the dialog shows the table of the new
        /// type.
        /// </summary>
        public void SwitchCompilationType()
        {
            RaisePropertyChanged(nameof(Weights));
            RaisePropertyChanged(nameof(CorrelationMatrix));
        }

        /// <summary>
        /// Shows a valid number of iterations with group separators; other text stays as typed.
        /// </summary>
        public void FormatOutputIterations()
        {
            if (TryParseIterations(out int iterations))
                OutputIterations = iterations.ToString("N0", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Why the compilation cannot be saved as it stands; empty when it can.
        /// </summary>
        public string GetErrorMessage()
        {
            var name = Name?.Trim();
            if (string.IsNullOrEmpty(name))
                return "Please enter a name for the compilation.";
            if (_pvm.Compilations.Any(c => c != _compilation && string.Equals(c.Name, name, StringComparison.CurrentCultureIgnoreCase)))
                return $"A compilation named '{name}' already exists.";
            if (_inputs.Count == 0)
                return "Please add at least one model to the compilation.";
            if (!TryParseIterations(out _))
                return "The number of output iterations must be a positive whole number.";
            return string.Empty;
        }

        /// <summary>
        /// Writes the edits into the compilation; a new compilation gets its result tables and
        /// joins the project's compilations, after the others.
        /// </summary>
        public void CommitChanges()
        {
            var target = _compilation ?? new CompilationModel();
            TryParseIterations(out int iterations);
            int rows = _weights.GetLength(0);

            target.Name = Name.Trim();
            target.Description = Description;
            target.OutputIterations = iterations;
            target.CompilationType = CompilationType;
            target.DOFreedom = DOFreedom;
            target.CsvFiles = _inputs.ToArray();
            target.Premiums = Enumerable.Range(0, rows).Select(r => _weights[r, 0]).ToArray();
            target.WeightColumns = Enumerable.Range(0, _inputs.Count)
                .Select(i => Enumerable.Range(0, rows).Select(r => _weights[r, i + 1]).ToArray())
                .ToArray();
            target.CorrelationMatrix = (double[,])_correlationMatrix.Clone();

            if (_compilation == null)
            {
                target.GenerateTables();
                _pvm.Compilations.Add(target);
            }
        }

        private void AddInput(string input)
        {
            int n = _inputs.Count, rows = _weights.GetLength(0);
            var weights = new double[rows, n + 2];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c <= n; c++)
                    weights[r, c] = _weights[r, c];
                weights[r, n + 1] = 1.0;
            }

            var correlation = Identity(n + 1);
            for (int r = 0; r < n; r++)
                for (int c = 0; c < n; c++)
                    correlation[r, c] = _correlationMatrix[r, c];

            _inputs.Add(input);
            _weights = weights;
            _correlationMatrix = correlation;
            RaiseInputsChanged();
        }

        private void RaiseInputsChanged()
        {
            RaisePropertyChanged(nameof(CsvFiles));
            RaisePropertyChanged(nameof(InputNames));
            RaisePropertyChanged(nameof(WeightColumnHeaders));
            RaisePropertyChanged(nameof(Weights));
            RaisePropertyChanged(nameof(CorrelationMatrix));
        }

        private bool TryParseIterations(out int iterations)
        {
            return int.TryParse(OutputIterations?.Trim(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out iterations) && iterations > 0;
        }

        private static string DisplayName(string input)
        {
            if (CompilationModel.TryParseUniqueName(input, out string name))
                return name;
            return Path.GetFileNameWithoutExtension(input);
        }

        private static double[,] Identity(int size)
        {
            var result = new double[size, size];
            for (int i = 0; i < size; i++)
                result[i, i] = 1.0;
            return result;
        }
    }
}
