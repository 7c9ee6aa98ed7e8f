// Stand-in for the native ReservePro engine (compiled into 037): the engine functions the C++/CLI
// glue calls, as static members of Module1 (the names the glue uses: RPLoadFile, RPCreateFile,
// the project operations, the CFormula/CMethod/CScalar getters), over the in-memory
// projects of EngineModel.cs and EngineObjects.cs. Native pointers are opaque handles
// (NativeHandle.cs). Results the stand-in cannot compute throw EngineUnavailableException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using ReserveProEngine;
using Solrotec.ReservePro.ObjectModel;

internal unsafe partial class Module1
{
    #region Constants shared with the glue

    internal const int PROP_AGE_INCREMENT = 1;
    internal const int PROP_ALL_PRIOR = 2;
    internal const int PROP_EXCLUDE_AP = 3;
    internal const int PROP_ABBREVIATE = 4;

    internal const int TEXT_WORKFLOW = 1;
    internal const int TEXT_NOTES = 2;
    internal const int TEXT_DESCRIPTION = 3;
    internal const int TEXT_DATES_FORMAT = 4;

    internal const int UPDATE_STATUS = EngineCodes.Status;

    private static string s_executingDirectory;

    #endregion

    #region Handles

    private static EngineProject P(CProject* p) => NativeHandle.Get<EngineProject>(p);

    private static EngineObject O(void* p) => NativeHandle.Get<EngineObject>(p);

    #endregion

    #region Projects

    internal static CProject* RPLoadFile(char* bstr)
    {
        var path = Marshal.PtrToStringBSTR((IntPtr)bstr);
        return (CProject*)NativeHandle.Alloc(EngineProject.LoadFile(path));
    }

    internal static CProject* RPLoadBinary(byte[] data)
    {
        return (CProject*)NativeHandle.Alloc(EngineProject.Load(data));
    }

    internal static byte[] RPSaveBinary(CProject* p) => P(p).Save();

    internal static CProject* RPCreateFile(int numLayers, ushort numexp, PRDLENGTH explen, ushort yrfirst, ushort intervalfirst, ushort numdev, PRDLENGTH devlen, ushort monthsfirstdev, ushort lastcalmonth)
    {
        var project = EngineProject.CreateBlank(numLayers, numexp, (int)explen, yrfirst, intervalfirst, numdev, (int)devlen, monthsfirstdev, lastcalmonth);
        return (CProject*)NativeHandle.Alloc(project);
    }

    /// <summary>The user-defined objects of the library project that p lacks (a new segment's).</summary>
    internal static void RPAddLibraryObjects(CProject* p, CProject* library) => P(p).AddUserObjectsOf(P(library));

    internal static void RPDeleteFile(CProject* p)
    {
        var project = P(p);
        foreach (var shared in project.SharedHandles.Values)
            FreeObject((void*)shared);
        project.SharedHandles.Clear();
        NativeHandle.Free(p);
    }

    internal static void RPSetExecutingDirectory(string directory)
    {
        s_executingDirectory = directory;
    }

    internal static int[] RPGetShape(CProject* p)
    {
        var s = P(p).State;
        return new[] { s.NumLayers, s.NumExp, s.ExpLen, s.YearFirst, s.IntervalFirst, s.NumDev, s.DevLen, s.MonthsFirstDev, s.LastCalMonth };
    }

    /// <summary>
    /// The end of the first exposure period: as set, else the end of month IntervalFirst of
    /// YearFirst.
    /// </summary>
    internal static DateTime RPGetFirstExposureDate(CProject* p)
    {
        var s = P(p).State;
        if (s.FirstExposureDate.HasValue)
            return s.FirstExposureDate.Value;
        var month = Math.Min(12, Math.Max(1, s.IntervalFirst));
        var year = Math.Max(1, (int)s.YearFirst);
        return new DateTime(year, month, DateTime.DaysInMonth(year, month));
    }

    internal static void RPSetFirstExposureDate(CProject* p, DateTime date) => P(p).State.FirstExposureDate = date;

    internal static int RPGetInt(CProject* p, int property)
    {
        var s = P(p).State;
        switch (property)
        {
            case PROP_AGE_INCREMENT: return s.PaymentPatternAgeIncrement;
            case PROP_ALL_PRIOR: return s.HasAllPrior ? 1 : 0;
            case PROP_EXCLUDE_AP: return s.ExcludeAPInStats ? 1 : 0;
            case PROP_ABBREVIATE: return s.AbbreviateLabels ? 1 : 0;
            default: throw new ArgumentOutOfRangeException(nameof(property));
        }
    }

    internal static void RPSetInt(CProject* p, int property, int value)
    {
        var s = P(p).State;
        switch (property)
        {
            case PROP_AGE_INCREMENT: s.PaymentPatternAgeIncrement = value; break;
            case PROP_ALL_PRIOR: s.HasAllPrior = value != 0; break;
            case PROP_EXCLUDE_AP: s.ExcludeAPInStats = value != 0; break;
            case PROP_ABBREVIATE: s.AbbreviateLabels = value != 0; break;
            default: throw new ArgumentOutOfRangeException(nameof(property));
        }
    }

    internal static string RPGetText(CProject* p, int which)
    {
        var s = P(p).State;
        switch (which)
        {
            case TEXT_WORKFLOW: return s.WorkflowDescription;
            case TEXT_NOTES: return s.Notes;
            case TEXT_DESCRIPTION: return s.Description;
            case TEXT_DATES_FORMAT: return s.DatesFormat;
            default: throw new ArgumentOutOfRangeException(nameof(which));
        }
    }

    internal static void RPSetText(CProject* p, int which, string value)
    {
        var s = P(p).State;
        switch (which)
        {
            case TEXT_WORKFLOW: s.WorkflowDescription = value; break;
            case TEXT_NOTES: s.Notes = value; break;
            case TEXT_DESCRIPTION: s.Description = value; break;
            case TEXT_DATES_FORMAT: s.DatesFormat = value; break;
            default: throw new ArgumentOutOfRangeException(nameof(which));
        }
    }

    /// <summary>
    /// Labels of kind 1 (exposure period ends), 2 (development ages in months), 3 (age-to-age
    /// pairs) or 4 (evaluation dates, one per exposure period, the latest last).
    /// </summary>
    internal static string[] RPGetLabels(CProject* p, int kind, int count)
    {
        var s = P(p).State;
        var first = RPGetFirstExposureDate(p);
        var format = !string.IsNullOrEmpty(s.DatesFormat) ? s.DatesFormat : s.ExpLen == 12 ? "yyyy" : "yyyy-MM";
        Func<DateTime, string> date = d => d.ToString(format, CultureInfo.InvariantCulture);
        Func<int, int> age = j => s.MonthsFirstDev + j * s.DevLen;
        switch (kind)
        {
            case 1:
                return Enumerable.Range(0, count < 0 ? s.NumExp : count).Select(i => date(EndOfMonth(first.AddMonths(i * s.ExpLen)))).ToArray();
            case 2:
                return Enumerable.Range(0, count < 0 ? s.NumDev : count).Select(j => age(j).ToString(CultureInfo.InvariantCulture)).ToArray();
            case 3:
                return Enumerable.Range(0, count < 0 ? Math.Max(0, s.NumDev - 1) : count).Select(j => age(j) + "-" + age(j + 1)).ToArray();
            case 4:
                var n = count < 0 ? s.NumExp : count;
                var latest = first.AddMonths((s.NumExp - 1) * s.ExpLen);
                return Enumerable.Range(0, n).Select(k => date(EndOfMonth(latest.AddMonths(-(n - 1 - k) * s.ExpLen)))).ToArray();
            default:
                throw new ArgumentOutOfRangeException(nameof(kind));
        }
    }

    private static DateTime EndOfMonth(DateTime d) => new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));

    /// <summary>is calculated layer: every layer keeps its own values here.</summary>
    internal static int RPIsCalculatedLayer(CProject* p, int layer)
    {
        var s = P(p).State;
        if (layer < 1 || layer > s.NumLayers)
            throw new ArgumentOutOfRangeException(nameof(layer));
        return 0;
    }

    /// <summary>partial period: the last calendar period is shorter than an exposure period.</summary>
    internal static bool RPIsPartialPeriod(CProject* p)
    {
        var s = P(p).State;
        return s.LastCalMonth > 0 && s.LastCalMonth < s.ExpLen;
    }

    #endregion

    #region Shape changes

    private static bool ByExposure(EngineProject project, EngineNode node)
    {
        var extent = EngineProject.ExtentOf(node);
        return extent == EngineProject.Extent.Column || extent == EngineProject.Extent.Grid;
    }

    private static bool ByDevelopment(EngineProject project, EngineNode node)
    {
        var extent = EngineProject.ExtentOf(node);
        return !node.IsResizable && (extent == EngineProject.Extent.Row || extent == EngineProject.Extent.Grid);
    }

    private static IEnumerable<Tuple<EngineData, EngineNode>> Grids(EngineProject project)
    {
        foreach (var kvp in project.State.Data)
        {
            var id = int.Parse(kvp.Key.Substring(kvp.Key.IndexOf(':') + 1), CultureInfo.InvariantCulture);
            var node = project.FindObject(id);
            if (node != null && node.Section != Sections.Methods && node.Section != Sections.Reports)
                yield return Tuple.Create(kvp.Value, node);
        }
    }

    internal static int RPUpdateShape(CProject* p, int firstDevelopmentPeriod, int lastCalendarPeriodMonth)
    {
        var s = P(p).State;
        if (firstDevelopmentPeriod <= 0 || lastCalendarPeriodMonth <= 0 || lastCalendarPeriodMonth > 12)
            return 1;
        s.MonthsFirstDev = firstDevelopmentPeriod;
        s.LastCalMonth = lastCalendarPeriodMonth;
        P(p).NotifyAll(EngineCodes.Resize);
        return 0;
    }

    /// <summary>
    /// A new evaluation: an exposure period at the end and/or a development age, as blank cells.
    /// clearSdfs blanks the selected factors of every exhibit.
    /// </summary>
    internal static int RPAddNewEval(CProject* p, bool addExposures, bool addDevelopments, bool clearSdfs)
    {
        var project = P(p);
        var s = project.State;
        foreach (var g in Grids(project).ToList())
        {
            var byExp = addExposures && ByExposure(project, g.Item2);
            var byDev = addDevelopments && ByDevelopment(project, g.Item2);
            g.Item1.Resize(g.Item1.Rows + (byExp ? 1 : 0), g.Item1.Cols + (byDev ? 1 : 0));
            if (clearSdfs)
                g.Item1.Selected = g.Item1.SelectedInterpolated = null;
        }
        if (addExposures)
            s.NumExp++;
        if (addDevelopments)
            s.NumDev++;
        project.NotifyAll(EngineCodes.Resize);
        return 0;
    }

    /// <summary>
    /// Removes the latest evaluation: the last exposure period and the latest value of every
    /// other row of the triangles.
    /// </summary>
    internal static int RPDelLastEval(CProject* p)
    {
        var project = P(p);
        var s = project.State;
        if (s.NumExp < 2)
            return 1;
        foreach (var g in Grids(project).ToList())
        {
            if (!ByExposure(project, g.Item2))
                continue;
            var data = g.Item1;
            data.RemoveRow(data.Rows - 1);
            if (ByDevelopment(project, g.Item2))
            {
                foreach (var row in data.Values)
                {
                    var last = Array.FindLastIndex(row, v => !double.IsNaN(v));
                    if (last >= 0)
                        row[last] = double.NaN;
                }
            }
        }
        s.NumExp--;
        project.NotifyAll(EngineCodes.Resize);
        return 0;
    }

    /// <summary>
    /// A blank exposure period before the first one; with allPrior it is the all-prior row. The
    /// first exposure period then ends one period earlier, and the triangles gain the development
    /// age that period has reached.
    /// </summary>
    internal static int RPInsertExposure(CProject* p, int at, bool allPrior)
    {
        var project = P(p);
        var s = project.State;
        if (allPrior && s.HasAllPrior)
            return 1;
        foreach (var g in Grids(project).ToList())
        {
            if (ByExposure(project, g.Item2))
                g.Item1.InsertRow(at);
            if (ByDevelopment(project, g.Item2))
                g.Item1.Resize(g.Item1.Rows, g.Item1.Cols + 1);
        }
        s.NumExp++;
        s.NumDev++;
        if (allPrior)
            s.HasAllPrior = true;
        ShiftFirstExposure(p, -1);
        project.NotifyAll(EngineCodes.Resize);
        return 0;
    }

    private static void ShiftFirstExposure(CProject* p, int periods)
    {
        var s = P(p).State;
        var first = RPGetFirstExposureDate(p).AddMonths(periods * s.ExpLen);
        s.FirstExposureDate = EndOfMonth(first);
        s.YearFirst = first.Year;
    }

    /// <summary>
    /// Removes the oldest exposure period and the development age only it had reached. Next to an
    /// all-prior row, the row joins it: with the Total algorithm its values are added to the
    /// all-prior row's.
    /// </summary>
    internal static int RPRemoveOldestExposure(CProject* p, int priorRowAlgorithm)
    {
        var project = P(p);
        var s = project.State;
        var row = s.HasAllPrior ? 1 : 0;
        if (s.NumExp <= row + 1 || s.NumDev < 2)
            return 1;
        if (s.HasAllPrior && priorRowAlgorithm != (int)PriorRowAlgorithm.Total)
            throw new EngineUnavailableException("merging the oldest row into the all-prior row along its diagonals");
        foreach (var g in Grids(project).ToList())
        {
            if (!ByExposure(project, g.Item2))
                continue;
            var data = g.Item1;
            if (s.HasAllPrior)
            {
                for (int c = 0; c < data.Cols; c++)
                {
                    var a = data.Values[0][c];
                    var b = data.Values[1][c];
                    data.Values[0][c] = double.IsNaN(a) ? b : double.IsNaN(b) ? a : a + b;
                }
            }
            data.RemoveRow(row);
            if (ByDevelopment(project, g.Item2))
                data.Resize(data.Rows, data.Cols - 1);
        }
        s.NumExp--;
        s.NumDev--;
        ShiftFirstExposure(p, 1);
        project.NotifyAll(EngineCodes.Resize);
        return 0;
    }

    internal static int RPRemoveAllPrior(CProject* p)
    {
        var project = P(p);
        var s = project.State;
        if (!s.HasAllPrior || s.NumExp < 2 || s.NumDev < 2)
            return 1;
        foreach (var g in Grids(project).ToList())
        {
            if (ByExposure(project, g.Item2))
                g.Item1.RemoveRow(0);
            if (ByDevelopment(project, g.Item2))
                g.Item1.Resize(g.Item1.Rows, g.Item1.Cols - 1);
        }
        s.NumExp--;
        s.NumDev--;
        s.HasAllPrior = false;
        ShiftFirstExposure(p, 1);
        project.NotifyAll(EngineCodes.Resize);
        return 0;
    }

    internal static int RPCompress(CProject* p, int newExpLen, int newDevLen, bool leaveCol1, bool clearSdf)
    {
        throw new EngineUnavailableException("compressing exposure or development periods");
    }

    #endregion

    #region Catalogue and definitions

    internal static int RPFindCatalogEntry(CProject* p, int id, int section, out string name, out string shortName, out int foundSection)
    {
        var node = P(p).Find(id, section);
        name = node?.Name;
        shortName = node?.ShortName;
        foundSection = node?.Section ?? 0;
        return node?.Id ?? 0;
    }

    /// <summary>
    /// The ids below a catalogue entry; 0 gives the sections.
    /// </summary>
    internal static int[] RPGetCatalogChildren(CProject* p, int id)
    {
        var project = P(p);
        if (id == 0)
            return project.State.Sections.Select(n => n.Id).ToArray();
        var node = project.Find(id, 0);
        return node == null ? new int[0] : node.Children.Select(n => n.Id).ToArray();
    }

    internal static DataObjectStatus RPGetObjectStatus(CProject* p, int layer, int id)
    {
        var project = P(p);
        var node = project.FindObject(id);
        return node == null ? DataObjectStatus.Absent : NewObject(project, node, layer).Status;
    }

    /// <summary>
    /// A table without a formula gives an empty one: 040's copy and 031's table enumerator read it
    /// unguarded. An empty formula given to a table is kept as none.
    /// </summary>
    internal static TableDefinition RPGetDefinition(CProject* p, int id)
    {
        var node = P(p).FindObject(id);
        if (node == null)
            return null;
        return new TableDefinition
        {
            Name = node.Name,
            ShortName = node.ShortName,
            Shape = node.Shape,
            DisplayType = node.DisplayType,
            DisplayDecimals = node.DisplayDecimals,
            Formula = node.Formula?.ToList() ?? new List<FormulaToken>(),
            IsResizable = node.IsResizable,
            HasSDF = node.HasSdf,
            ExhibitType = node.ExhibitType,
            TableType = ReserveProTypeOf(node.Section),
        };
    }

    private static DataObjectType ReserveProTypeOf(int section) => Solrotec.ReservePro.Services.XEngine.TypeOfSection(section, 0);

    internal static MethodDefinition RPGetMethodDefinition(CProject* p, int id)
    {
        var node = P(p).FindObject(id);
        var md = node?.Method;
        if (md == null)
            return null;
        return new MethodDefinition
        {
            Id = node.Id,
            Name = node.Name,
            ShortName = node.ShortName,
            Basis = md.Basis,
            MethodType = md.MethodType,
            UltimateIndex = md.UltimateIndex,
            Columns = md.Columns?.ToList(),
        };
    }

    /// <summary>
    /// Adds an object to a section at the given index (last three digits); returns its id.
    /// </summary>
    internal static int RPAddObject(CProject* p, int section, int index, TableDefinition def, short decimals)
    {
        var project = P(p);
        var node = project.AddObject(section, index % 1000, def.Name, def.ShortName);
        Apply(node, def, decimals);
        return node.Id;
    }

    private static void Apply(EngineNode node, TableDefinition def, short decimals)
    {
        node.Name = def.Name;
        node.ShortName = def.ShortName;
        node.Shape = def.Shape;
        node.DisplayType = def.DisplayType;
        node.DisplayDecimals = def.DisplayDecimals;
        node.Decimals = decimals;
        node.Formula = def.Formula != null && def.Formula.Count > 0 ? def.Formula.ToList() : null;
        node.IsResizable = def.IsResizable;
        node.HasSdf = def.HasSDF;
        node.ExhibitType = def.ExhibitType;
    }

    /// <summary>
    /// A definition with a method type goes to the methods, one without to the reports.
    /// </summary>
    internal static int RPAddMethod(CProject* p, MethodDefinition def)
    {
        if (!def.Id.HasValue)
            throw new ArgumentException("The method definition has no id.");
        var section = def.MethodType != 0 ? Sections.Methods : Sections.Reports;
        var node = P(p).AddObject(section, def.Id.Value % 1000, def.Name, def.ShortName);
        node.Method = Copy(def, node.Id);
        return node.Id;
    }

    private static MethodDefinition Copy(MethodDefinition def, int id) => new MethodDefinition
    {
        Id = id,
        Name = def.Name,
        ShortName = def.ShortName,
        Basis = def.Basis,
        MethodType = def.MethodType,
        UltimateIndex = def.UltimateIndex,
        Columns = def.Columns?.ToList() ?? new List<ColumnDefinition>(),
    };

    internal static int RPSetDefinition(CProject* p, int id, TableDefinition def, short decimals)
    {
        var project = P(p);
        var node = project.FindObject(id);
        if (node == null)
            return 1;
        Apply(node, def, decimals);
        project.Changed(node, EngineCodes.Table, 0);
        return 0;
    }

    internal static int RPSetMethodDefinition(CProject* p, int id, MethodDefinition def)
    {
        var node = P(p).FindObject(id);
        if (node == null || node.Method == null)
            return 1;
        node.Name = def.Name;
        node.ShortName = def.ShortName;
        node.Method = Copy(def, id);
        return 0;
    }

    /// <summary>delete object: 0 when it was removed.</summary>
    internal static int RPDeleteObject(CProject* p, int id)
    {
        var project = P(p);
        var node = project.FindObject(id);
        return node != null && project.Remove(node) ? 0 : 1;
    }

    internal static int RPMoveToFolder(CProject* p, int id, int folderId)
    {
        var project = P(p);
        var node = project.FindObject(id);
        var folder = project.Find(folderId, 0);
        if (node == null || folder == null || !folder.IsFolder)
            return 1;
        project.Parent(node).Children.Remove(node);
        folder.Children.Add(node);
        return 0;
    }

    internal static int RPFindByName(CProject* p, string name, int section, bool systemOnly, out string longName, out string shortName)
    {
        var node = P(p).Objects().FirstOrDefault(n =>
            (section == 0 || n.Section == section) &&
            (!systemOnly || n.Id % 1000 <= 500) &&
            (string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(n.ShortName, name, StringComparison.OrdinalIgnoreCase)));
        longName = node?.Name;
        shortName = node?.ShortName;
        return node?.Id ?? 0;
    }

    /// <summary>
    /// The first free index from start on (below 1000) in the section; -1 when none is left.
    /// </summary>
    internal static int RPNextIndex(CProject* p, int section, int start)
    {
        var used = new HashSet<int>(P(p).Objects().Where(n => section == 0 || n.Section == section).Select(n => n.Id % 1000));
        for (var i = Math.Max(0, start); i < 1000; i++)
        {
            if (!used.Contains(i))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The shape of a formula's result, in the shapes the Table Library compares: that of its
    /// largest reference (a formula of numbers is a single value). A column is Column when the
    /// caller asks for a row type (a Column table), else OneD.
    /// </summary>
    internal static ValueShape RPGetFormulaShape(CProject* p, IList<FormulaToken> formula, bool requestRow)
    {
        var project = P(p);
        var error = RPValidateFormula(p, 0, formula);
        if (error != null)
            throw new ArgumentException(error);
        int rows = 1, cols = 1;
        foreach (var id in FormulaEvaluator.References(formula))
        {
            var node = project.FindObject(id);
            rows = Math.Max(rows, project.Rows(node));
            cols = Math.Max(cols, project.Cols(node));
        }
        if (rows == 1 && cols == 1)
            return ValueShape.Scalar;
        if (rows == 1)
            return ValueShape.Row;
        if (cols == 1)
            return requestRow ? ValueShape.Column : ValueShape.OneD;
        return ValueShape.TwoD;
    }

    /// <summary>
    /// Null for a formula the stand-in can read (references to existing tables other than id,
    /// numbers, + - * / and balanced brackets), else what is wrong with it. A term of the
    /// engine's own formula language cannot be checked here.
    /// </summary>
    internal static string RPValidateFormula(CProject* p, int id, IList<FormulaToken> formula)
    {
        var project = P(p);
        if (formula == null || formula.Count == 0)
            return "The formula is empty.";
        var expectOperand = true;
        var depth = 0;
        foreach (var token in formula)
        {
            var u = token.User;
            if (token.RefId.HasValue)
            {
                if (!expectOperand)
                    return "An operator is missing before '" + u + "'.";
                var refId = token.RefId.Value % 1000000000;
                if (project.FindObject(refId) == null)
                    return "'" + u + "' is not a table of the project.";
                if (id != 0 && refId == id % 1000000000)
                    return "The formula refers to its own table.";
                expectOperand = false;
            }
            else if (u == "(")
            {
                if (!expectOperand)
                    return "An operator is missing before '('.";
                depth++;
            }
            else if (u == ")")
            {
                if (expectOperand || --depth < 0)
                    return "Unbalanced ')'.";
            }
            else if (u == "+" || u == "-" || u == "*" || u == "/")
            {
                if (expectOperand && u != "-")
                    return "'" + u + "' has no left operand.";
                expectOperand = true;
            }
            else if (double.TryParse(u, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                if (!expectOperand)
                    return "An operator is missing before '" + u + "'.";
                expectOperand = false;
            }
            else
            {
                throw new EngineUnavailableException("checking the formula term '" + u + "'");
            }
        }
        if (expectOperand)
            return "The formula ends with an operator.";
        return depth != 0 ? "Unbalanced '('." : null;
    }

    internal static string RPGetFootnote(CProject* p, int id) => P(p).FindObject(id)?.Footnote;

    internal static void RPSetFootnote(CProject* p, int id, string footnote)
    {
        var node = P(p).FindObject(id) ?? throw new ArgumentException("Unknown table " + id);
        node.Footnote = footnote;
    }

    internal static void RPSetExhibitType(CProject* p, int id, int exhibitType)
    {
        var node = P(p).Find(id, Sections.Exhibits);
        if (node != null)
            node.ExhibitType = (ExhibitType)exhibitType;
    }

    /// <summary>initialise exhibit types: the types are kept on the exhibits themselves.</summary>
    internal static void RPInitializeExhibitTypes(CProject* p) { P(p); }

    /// <summary>deinitialise exhibit types.</summary>
    internal static void RPDeInitializeExhibitTypes(CProject* p) { P(p); }

    #endregion

    #region Summary reports and statistics

    /// <summary>is summary report.</summary>
    internal static int RPIsSummaryReport(CProject* p, int id)
    {
        var node = P(p).FindObject(id % 1000000000);
        return node != null && node.IsSummaryReport ? 1 : 0;
    }

    internal static int RPSetSummaryOptions(CProject* p, int id, bool showAverage, bool showWeighted, bool showSelected, int rowCount, int[] included)
    {
        var project = P(p);
        var node = project.FindObject(id);
        if (node == null || !node.IsSummaryReport)
            return 1;
        var o = project.SummaryOptions(id);
        o.ShowAverage = showAverage;
        o.ShowWeightedAverage = showWeighted;
        o.ShowSelected = showSelected;
        o.RowCount = rowCount;
        o.IncludedUltimates = included.ToList();
        return 0;
    }

    internal static int[] RPGetSummaryOptions(CProject* p, int id, out bool showAverage, out bool showWeighted, out bool showSelected, out int rowCount)
    {
        var o = P(p).SummaryOptions(id);
        showAverage = o.ShowAverage;
        showWeighted = o.ShowWeightedAverage;
        showSelected = o.ShowSelected;
        rowCount = o.RowCount;
        return o.IncludedUltimates.ToArray();
    }

    /// <summary>
    /// The statistics of an exhibit type (-1: the project's defaults), with the project's flags.
    /// </summary>
    internal static StatOptions RPGetStatOptions(CProject* p, int exhibitType)
    {
        var project = P(p);
        project.State.StatOptions.TryGetValue(exhibitType, out var stored);
        var result = stored != null ? (StatOptions)stored.Clone() : new StatOptions { Stats = new List<StatItem>() };
        result.ExcludeAPInStats = project.State.ExcludeAPInStats;
        result.AbbreviateLabels = project.State.AbbreviateLabels;
        return result;
    }

    internal static void RPSetStatOptions(CProject* p, int exhibitType, StatOptions options)
    {
        var project = P(p);
        project.State.StatOptions[exhibitType] = (StatOptions)options.Clone();
        if (exhibitType == -1)
        {
            project.State.ExcludeAPInStats = options.ExcludeAPInStats;
            project.State.AbbreviateLabels = options.AbbreviateLabels;
        }
    }

    /// <summary>refresh statistics: the exhibits recompute them when read.</summary>
    internal static void RPRefreshStats(CProject* p)
    {
        var project = P(p);
        foreach (var exhibit in project.Objects().Where(n => n.Section == Sections.Exhibits).ToList())
            project.Changed(exhibit, EngineCodes.Table, 0);
    }

    /// <summary>recalculate: values are computed when read, so the adapters are told to reread.</summary>
    internal static void RPRecalculate(CProject* p)
    {
        P(p).NotifyAll(EngineCodes.Table);
    }

    internal static int RPWeightObjectId(int reportId, int ultimateId)
    {
        return 900000000 + (reportId % 1000) * 1000 + ultimateId % 1000;
    }

    /// <summary>update weight (id1 the report, id2 the weights object).</summary>
    internal static void RPUpdateWeight(CProject* p, int id1, int id2, int row, double value)
    {
        var weights = new WeightsObject { Project = P(p), WeightObjectId = id2 };
        if (row >= 0 && row < weights.Rows)
            weights.SetValue(row, 0, value);
    }

    /// <summary>clear weights.</summary>
    internal static void RPClearWeights(CProject* p)
    {
        var project = P(p);
        project.State.Weights.Clear();
        project.NotifyAll(EngineCodes.Table);
    }

    /// <summary>refresh the formulas that read weights.</summary>
    internal static void RPRefreshFormulasWithGetWeightsFunction(CProject* p)
    {
        P(p).NotifyAll(EngineCodes.Table);
    }

    internal static void RPSetSalvageSign(CProject* p, double sign)
    {
        if (sign != 1.0 && sign != -1.0)
            throw new ArgumentOutOfRangeException(nameof(sign), "The salvage and subrogation sign is 1 or -1.");
        P(p).State.SalvageSign = sign;
    }

    #endregion

    #region Historical factors and interpolation

    /// <summary>has historical selected factor libraries.</summary>
    internal static bool RPHasHistoricalSelectedFactorsLibraries(CProject* p) => P(p).State.HistoricalLibraries.Count > 0;

    /// <summary>reset prior SDFs of every exhibit.</summary>
    internal static void RPResetExhibitsPriorSdfs(CProject* p)
    {
        foreach (var data in P(p).AllData())
            data.HistoricalFactors.Clear();
    }

    internal static IEnumerable<HistoricalSelectedFactorsLibraryValuationDate> RPGetHistoricalLibraries(CProject* p)
    {
        return P(p).State.HistoricalLibraries.Select(l => new HistoricalSelectedFactorsLibraryValuationDate(l.Index, l.Label, l.ValuationDate.Day, l.ValuationDate.Month, l.ValuationDate.Year)).ToList();
    }

    internal static IEnumerable<ExhibitHistoricalFactors> RPGetHistoricalFactors(CProject* p, int exhibitId)
    {
        return P(p).State.HistoricalLibraries
            .Where(l => l.Factors.ContainsKey(exhibitId))
            .Select(l => l.Factors[exhibitId])
            .ToList();
    }

    internal static List<int[]> RPGetInterpolationOptions(CProject* p, out bool display, out bool useInMethods, out bool abbreviate, out int periodType, out int periodAdjustment)
    {
        var i = P(p).State.Interpolation;
        display = i.Display;
        useInMethods = i.UseInMethods;
        abbreviate = i.AbbreviateLabels;
        periodType = i.PeriodType;
        periodAdjustment = i.PeriodAdjustment;
        return i.Selections.Select(x => (int[])x.Clone()).ToList();
    }

    internal static void RPSetInterpolationOptions(CProject* p, bool display, bool useInMethods, bool abbreviate, int periodType, int periodAdjustment, List<int[]> selections)
    {
        var project = P(p);
        var i = project.State.Interpolation;
        i.Display = display;
        i.UseInMethods = useInMethods;
        i.AbbreviateLabels = abbreviate;
        i.PeriodType = periodType;
        i.PeriodAdjustment = periodAdjustment;
        i.Selections = selections.Select(x => (int[])x.Clone()).ToList();
        project.NotifyAll(EngineCodes.Table);
    }

    internal static string RPGetInterpolationLabel(CProject* p, int row)
    {
        var selections = P(p).State.Interpolation.Selections;
        if (row < 0 || row >= selections.Count)
            throw new ArgumentOutOfRangeException(nameof(row));
        return (ENUM_CURVE_TYPE)selections[row][0] + " (" + (ENUM_INPUT_TYPE)selections[row][1] + ")";
    }

    /// <summary>interpolation count: one row per selection.</summary>
    internal static int RPGetInterpolationCount(CProject* p) => P(p).State.Interpolation.Selections.Count;

    /// <summary>interpolation results of one selection.</summary>
    internal static CDataObject* RPGetInterpolationResults(CProject* p, CExhibit* exhibit, int row)
    {
        throw new EngineUnavailableException("interpolated factors");
    }

    /// <summary>
    /// interpolated factors: on the project's own development ages (first age and period length)
    /// no interpolation is needed, so they are the factors as given; other ages need the engine.
    /// </summary>
    internal static CDataObject* RPGetInterpolatedFactors(CProject* p, EXHIBITTYPE exhibitType, CDataObject* factors, int firstPeriod, int periodLength)
    {
        var s = P(p).State;
        if (firstPeriod == s.MonthsFirstDev && periodLength == s.DevLen)
            return RPCreateVector(((VectorObject)O(factors)).Values.ToArray());
        throw new EngineUnavailableException("interpolated factors");
    }

    /// <summary>interpolated factors for a payment pattern.</summary>
    internal static CDataObject* RPGetInterpolatedFactorsForPPA(CProject* p, ENUM_CURVE_TYPE curveType, CDataObject* factors, int firstPeriod, int periodLength)
    {
        throw new EngineUnavailableException("interpolated payment pattern factors");
    }

    /// <summary>historical factor settings: the curve and input used for historical factors.</summary>
    internal static void RPSetHistoricalFactorsSettings(CProject* p, ENUM_CURVE_TYPE curveType, ENUM_INPUT_TYPE inputType)
    {
        var i = P(p).State.Interpolation;
        i.HistoricalCurveType = (int)curveType;
        i.HistoricalInputType = (int)inputType;
    }

    /// <summary>construct an interpolation helper in the block the glue allocated.</summary>
    internal static CInterpolationHelper* RPConstructInterpolationHelper(CInterpolationHelper* mem)
    {
        return (CInterpolationHelper*)NativeHandle.Bind(mem, new InterpolationHelper());
    }

    /// <summary>bind an interpolation helper to a project.</summary>
    internal static void RPBindInterpolationHelper(CInterpolationHelper* helper, CProject* p)
    {
        NativeHandle.Get<InterpolationHelper>(helper).Project = P(p);
    }

    internal static void RPGetFirstInterpolatedAge(CProject* p, FirstAgeOfInterpolatedHistoricalFactors result)
    {
        throw new EngineUnavailableException("the first age of interpolated historical factors");
    }

    #endregion

    #region Objects

    private static EngineObject NewObject(EngineProject project, EngineNode node, int layer)
    {
        EngineObject obj;
        switch (node.Section)
        {
            case Sections.Exhibits: obj = new ExhibitObject(); break;
            case Sections.Methods:
            case Sections.Reports: obj = new MethodObject(); break;
            default: obj = new EngineObject(); break;
        }
        obj.Project = project;
        obj.Node = node;
        obj.Layer = layer;
        return obj;
    }

    /// <summary>
    /// Opens object id of a layer for an adapter whose notifier then gets its changes; without a
    /// notifier the project's shared handle of that object is returned. Weights objects
    /// (RPWeightObjectId) open as such. Null when the project has no such object.
    /// </summary>
    internal static void* RPOpenObject(CProject* p, int id, int layer, CNotify* notify)
    {
        var project = P(p);
        id %= 1000000000;
        if (notify == null)
        {
            var key = layer * 1000000000L + id;
            if (project.SharedHandles.TryGetValue(key, out var shared))
                return (void*)shared;
        }
        EngineObject obj;
        if (id >= 900000000)
        {
            obj = new WeightsObject { Project = project, Node = new EngineNode { Id = id, Name = "Weights" }, Layer = layer, WeightObjectId = id };
        }
        else
        {
            var node = project.FindObject(id);
            if (node == null)
                return null;
            obj = NewObject(project, node, layer);
        }
        var handle = NativeHandle.Alloc(obj);
        if (notify == null)
        {
            project.SharedHandles[layer * 1000000000L + id] = (IntPtr)handle;
        }
        else
        {
            var n = NativeHandle.Get<EngineNotify>(notify);
            n.Target = obj;
            project.Attach(n);
        }
        return handle;
    }

    internal static void RPCloseObject(CProject* p, CFormula* obj, CNotify* notify)
    {
        var project = P(p);
        if (notify != null)
        {
            var n = NativeHandle.Get<EngineNotify>(notify);
            project.Detach(n);
            n.Target = null;
        }
        if (obj != null && !project.SharedHandles.ContainsValue((IntPtr)obj))
            FreeObject(obj);
    }

    private static void FreeObject(void* obj)
    {
        foreach (var child in O(obj).Children.Values)
            NativeHandle.Free((void*)child);
        NativeHandle.Free(obj);
    }

    internal static CNotify* RPCreateNotify(UpdateDelegate callback)
    {
        return (CNotify*)NativeHandle.Alloc(new EngineNotify { Callback = (w, l) => callback(w, l) });
    }

    internal static void RPDeleteNotify(CNotify* notify)
    {
        var n = NativeHandle.Get<EngineNotify>(notify);
        n.Target?.Project.Detach(n);
        NativeHandle.Free(notify);
    }

    internal static void RPBeginBatch(CDataObject* pdo)
    {
        O(pdo).BatchDepth++;
    }

    internal static void RPEndBatch(CDataObject* pdo)
    {
        var obj = O(pdo);
        if (obj.BatchDepth > 0 && --obj.BatchDepth == 0 && obj.BatchChanged)
        {
            obj.BatchChanged = false;
            obj.Changed(obj.BatchCode, 0);
        }
    }

    internal static IEnumerable<KeyValuePair<CellIndexes, string>> RPGetCellNotes(CDataObject* pdo)
    {
        var obj = O(pdo);
        if (obj is VectorObject || obj is WeightsObject || obj is FactorObject || obj is MethodColumnObject)
            return new KeyValuePair<CellIndexes, string>[0];
        return obj.Data.Notes.Select(kvp =>
        {
            var parts = kvp.Key.Split(':');
            var cell = new CellIndexes { Row = int.Parse(parts[0], CultureInfo.InvariantCulture), Col = int.Parse(parts[1], CultureInfo.InvariantCulture) };
            return new KeyValuePair<CellIndexes, string>(cell, kvp.Value);
        }).ToList();
    }

    internal static int RPGetRows(CDataObject* pdo) => O(pdo).Rows;

    internal static int RPGetCols(CDataObject* pdo) => O(pdo).Cols;

    internal static int RPIsReadOnly(CDataObject* pdo) => O(pdo).IsReadOnly ? 1 : 0;

    internal static IList<FormulaToken> RPGetFormula(CFormula* pdo) => O(pdo).Formula?.ToList();

    internal static string RPGetName(CFormula* pdo) => O(pdo).Name;

    internal static SeriesType RPGetSeriesType(CFormula* pdo)
    {
        var column = O(pdo) as MethodColumnObject ?? throw new InvalidOperationException("Not a method column.");
        return column.SeriesType;
    }

    internal static double RPGetValue(CDataObject* pdo, int r, int c) => O(pdo).GetValue(r, c);

    internal static void RPSetValue(CDataObject* pdo, int r, int c, double v) => O(pdo).SetValue(r, c, v);

    internal static int RPTranslateColumn(CDataObject* pdo, int r, int c) => O(pdo).Column(r, c);

    internal static int RPGetCellState(CDataObject* pdo, int r, int c) => (int)O(pdo).GetCellState(r, c);

    internal static void RPFillBlanks(CDataObject* pdo, double value, bool allCells) => O(pdo).FillBlanks(value, allCells);

    internal static int RPResize(CDataObject* pdo, int rows, int cols)
    {
        var obj = O(pdo);
        if (!obj.Data.Resizable || rows < 1 || cols < 1)
            return 1;
        obj.Resize(rows, cols);
        return 0;
    }

    internal static CDataObject* RPCreateVector(double[] values)
    {
        return (CDataObject*)NativeHandle.Alloc(new VectorObject { Values = values, Node = new EngineNode() });
    }

    /// <summary>Destroys an object built in a block of the glue (ConstructCumulative); the glue frees the block.</summary>
    internal static void RPDestroyDataObject(CDataObject* pdo) => NativeHandle.Unbind(pdo);

    /// <summary>Destroys and frees an object the engine allocated (RPCreateVector, results).</summary>
    internal static void RPReleaseDataObject(CDataObject* pdo) => NativeHandle.Free(pdo);

    internal static CDataObject* ConstructCumulative(CDataObject* source, CDataObject* mem)
    {
        var src = O(source);
        return (CDataObject*)NativeHandle.Bind(mem, new CumulativeObject { Source = src, Project = src.Project, Node = src.Node, Layer = src.Layer });
    }

    internal static DataObjectStatus GetDataStatus(CDataObject* pdo) => O(pdo).Status;

    internal static int GetResizable(CDataObject* pdo)
    {
        var obj = O(pdo);
        return !(obj is VectorObject) && !(obj is WeightsObject) && obj.Data.Resizable ? 1 : 0;
    }

    internal static void SetResizable(CDataObject* pdo, int value)
    {
        O(pdo).Data.Resizable = value != 0;
    }

    internal static int IsStatusNotificationSuppressed(CFormula* pdo) => 0;

    internal static string GetNumberFormat(CFormula* pdo) => CFormula_GetFormat(pdo);

    /// <summary>
    /// .NET format of the object's display type and decimals: N (number), C (currency) or P
    /// (percent), with no decimals when they are not shown, the format's own number for the
    /// default decimals (-1), else the number given.
    /// </summary>
    internal static string CFormula_GetFormat(CFormula* pdo)
    {
        var node = O(pdo).Node;
        var letter = node.DisplayType == DisplayType.Currency ? "C" : node.DisplayType == DisplayType.Percent ? "P" : "N";
        if (!node.DisplayDecimals)
            return letter + "0";
        return node.Decimals < 0 ? letter : letter + node.Decimals.ToString(CultureInfo.InvariantCulture);
    }

    #endregion

    #region Scalars

    internal static double CScalar_GetValue(CScalar* p) => O(p).Cumulative(0, 0);

    internal static int CScalar_IsBlank(CScalar* p) => double.IsNaN(O(p).Cumulative(0, 0)) ? 1 : 0;

    internal static void CScalar_SetValue(CScalar* p, double value) => O(p).SetCumulative(0, 0, value);

    #endregion

    #region Methods

    private static MethodObject M(CMethod* p) => NativeHandle.Get<EngineObject>(p) as MethodObject ?? throw new InvalidOperationException("Not a method.");

    internal static int RPMethodColumnCount(CMethod* p) => M(p).ColumnCount;

    internal static int RPMethodColumnLength(CMethod* p) => M(p).ColumnLength;

    internal static CDataObject* RPMethodGetColumn(CMethod* p, int index)
    {
        var method = M(p);
        if (index < 0 || index >= method.ColumnCount)
            throw new ArgumentOutOfRangeException(nameof(index));
        if (!method.Children.TryGetValue(index, out var handle))
        {
            handle = (IntPtr)NativeHandle.Alloc(new MethodColumnObject { Method = method, Index = index, Project = method.Project, Node = method.Node, Layer = method.Layer });
            method.Children[index] = handle;
        }
        return (CDataObject*)handle;
    }

    private static int Supports(CMethod* p, TotalingType totaling) =>
        M(p).Node.Method?.Columns?.Any(c => c.TotalingType == totaling) == true ? 1 : 0;

    internal static int CMethod_SumSupported(CMethod* p) => Supports(p, TotalingType.Sum);

    /// <summary>Definitions offer sums only.</summary>
    internal static int CMethod_MinSupported(CMethod* p) { M(p); return 0; }

    internal static int CMethod_MaxSupported(CMethod* p) { M(p); return 0; }

    internal static int CMethod_BooleanSupported(CMethod* p) { M(p); return 0; }

    /// <summary>
    /// An aggregate of the values: sum, minimum, maximum, average, or a bitwise or of the values
    /// as whole numbers; NaN without values, and for aggregates the engine fits (trends, curves).
    /// </summary>
    internal static double Aggregate(AggregateFunctions aggregate, IList<double> values)
    {
        if (values.Count == 0)
            return double.NaN;
        if (aggregate == AggregateFunctions.SUM || aggregate == AggregateFunctions.Total)
            return values.Sum();
        if (aggregate == AggregateFunctions.MIN)
            return values.Min();
        if (aggregate == AggregateFunctions.MAX)
            return values.Max();
        if (aggregate == AggregateFunctions.Average)
            return values.Average();
        if (aggregate == AggregateFunctions.BITWISE_OR)
            return values.Aggregate(0L, (acc, v) => acc | (long)v);
        throw new EngineUnavailableException(aggregate + " of a column");
    }

    #endregion

    #region Exhibits

    private static ExhibitObject X(CExhibit* p) => NativeHandle.Get<EngineObject>(p) as ExhibitObject ?? throw new InvalidOperationException("Not an exhibit.");

    /// <summary>The exhibit's triangle: the exhibit object itself.</summary>
    internal static CDataObject* GetExhibitDataObject(CExhibit* p)
    {
        X(p);
        return (CDataObject*)p;
    }

    /// <summary>Interpolated selections exist for exhibits with SDFs in a partial period.</summary>
    internal static int HasSelectedInterpolated(CExhibit* p)
    {
        var exhibit = X(p);
        var s = exhibit.Project.State;
        return exhibit.Node.HasSdf && s.LastCalMonth > 0 && s.LastCalMonth < s.ExpLen ? 1 : 0;
    }

    internal static void SetKeepTailAnalysis(CExhibit* p, bool keep)
    {
        X(p).Data.KeepTailAnalysis = keep;
    }

    internal static CDataObject* RPExhibitFactors(CExhibit* p, int series, int view)
    {
        var exhibit = X(p);
        var key = 1 + series * 10 + view;
        if (!exhibit.Children.TryGetValue(key, out var handle))
        {
            handle = (IntPtr)NativeHandle.Alloc(new FactorObject { Exhibit = exhibit, Series = series, View = view, Project = exhibit.Project, Node = exhibit.Node, Layer = exhibit.Layer });
            exhibit.Children[key] = handle;
        }
        return (CDataObject*)handle;
    }

    internal static void RPSetExcluded(CDataObject* p, int r, int c, bool value)
    {
        (O(p) as ExhibitObject ?? throw new InvalidOperationException("Not an exhibit.")).SetExcluded(r, c, value);
    }

    internal static bool RPIsExcluded(CDataObject* p, int r, int c)
    {
        return (O(p) as ExhibitObject ?? throw new InvalidOperationException("Not an exhibit.")).IsExcluded(r, c);
    }

    internal static int RPStatisticsCount(CExhibit* p) => X(p).StatisticsCount;

    internal static int RPStatisticsRows(CExhibit* p, int statIndex) => X(p).StatisticsRows(statIndex);

    internal static double RPStatisticsValue(CExhibit* p, int statIndex, int statRow, int col, bool excludeFirstRow) => X(p).StatisticValue(statIndex, statRow, col, excludeFirstRow);

    internal static string RPStatisticsTitle(CExhibit* p, int statIndex, int statRow, bool abbreviate) => X(p).StatisticTitle(statIndex, statRow, abbreviate);

    internal static List<TFACurveData> RPGetTailCurves(CExhibit* p) => X(p).Data.TailCurves;

    internal static double RPTailFitValue(CExhibit* p, TFACurveType curve, int index)
    {
        X(p);
        throw new EngineUnavailableException("the fitted values of the " + curve + " tail curve");
    }

    internal static void RPTailRefit(CExhibit* p, List<double> dataPoints)
    {
        X(p);
        throw new EngineUnavailableException("refitting the tail curves");
    }

    internal static void RPSetHistoricalFactors(CExhibit* p, int type, double[] factors, int delta, bool isPrior)
    {
        var exhibit = X(p);
        exhibit.Data.HistoricalFactors[(isPrior ? "prior:" : "current:") + type] = factors.Skip(Math.Max(0, delta)).ToArray();
    }

    internal static void RPClearHistoricalFactors(CExhibit* p) => X(p).Data.HistoricalFactors.Clear();

    internal static void RPSmoothingRange(CExhibit* p, int row, int startColumn, int endColumn, int type, bool add)
    {
        X(p);
        throw new EngineUnavailableException("smoothing the selected factors");
    }

    #endregion

    #region Ids

    /// <summary>The graph part of an id: ids of graphs are table ids plus 1000000000.</summary>
    internal static int DelGraphIDOf(int id) => id % 1000000000;

    /// <summary>The data type of an id: its hundred-millions digit (101000801 gives 1).</summary>
    internal static int GetIDDataType(int id) => id % 1000000000 / 100000000;

    /// <summary>The object type of an id: its two digits below the data type (101000801 gives 1).</summary>
    internal static int GetIDDOType(int id) => id % 100000000 / 1000000;

    #endregion
}
