/*
 * Dialog view model that shows the merge conflicts found during a template import as a sorted list
 * and lets the user export them to CSV. The constructor wraps the conflict list in its default
 * collection view, sorts it by severity (highest first), then object type, then display id, and
 * records whether any conflict is above Warning. The extension command raises the PickFile
 * interaction to get a save path. SaveToFile then writes one CSV row for each detail of each
 * conflict, in the view's sorted order. Saving the dialog is always allowed.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TemplateImportPreviewVm : DialogViewModel
    {
        /// <summary>
        /// Set only in the constructor: true when the highest conflict severity is above Warning,
        /// and left false for an empty list.
        /// </summary>
        bool dataLoss = false;

        /// <summary>
        /// Registered read-only, so only the private setter, through this key, can assign the view,
        /// while bindings can still read it.
        /// </summary>
        static readonly DependencyPropertyKey ConflictsProperty = DependencyProperty.RegisterReadOnly(
            "Conflicts", typeof(ICollectionView), typeof(TemplateImportPreviewVm), new PropertyMetadata(null));

        public ICollectionView Conflicts
        {
            get { return (ICollectionView)GetValue(ConflictsProperty.DependencyProperty); }
            private set { SetValue(ConflictsProperty, value); }
        }

        public InteractionRequest<Confirmation> PickFile { get; private set; }

        public TemplateImportPreviewVm() : this(null)
        {
        }

        public TemplateImportPreviewVm(System.Collections.Generic.IList<TableError> mergeConflicts)
        {
            PickFile = new InteractionRequest<Confirmation>();
            // A null list becomes an empty array so the view and the Count check below still work,
            // and the parameterless constructor depends on this.
            if (mergeConflicts == null)
                mergeConflicts = new TableError[0];
            Conflicts = CollectionViewSource.GetDefaultView(mergeConflicts);
            // Clearing first makes the three sorts added below the only ones on the view.
            Conflicts.SortDescriptions.Clear();
            Conflicts.SortDescriptions.Add(new SortDescription("Severity", ListSortDirection.Descending));
            // Dotted paths sort by members of the nested Original object.
            Conflicts.SortDescriptions.Add(new SortDescription("Original.DataObjectType", ListSortDirection.Ascending));
            Conflicts.SortDescriptions.Add(new SortDescription("Original.DisplayId", ListSortDirection.Ascending));
            Conflicts.Refresh();

            // Max throws on an empty sequence, hence the guard; a list whose highest severity is
            // Warning leaves dataLoss false.
            if (mergeConflicts.Count > 0)
            {
                var max = mergeConflicts.Max(c => c.Severity);
                dataLoss = max > TableErrorSeverity.Warning;
            }
        }

        public string Message { get; set; }

        protected override bool CanSave(Window arg)
        {
            return true;
        }

        public override object ExtensionCommandContent
        {
            get { return "Save This List"; }
        }

        protected override bool CanExecuteExtension()
        {
            return true;
        }

        public override bool HasExtensionCommand
        {
            get { return true; }
        }

        protected override async void Extension()
        {
            var confirm = await AsyncInteractionHelper.RaiseAsync(PickFile, new Confirmation
            {
                Content = new PickFileOptions
                {
                    IsSaving = true,
                    Filter = "CSV files|*.csv|All files|*.*"
                }
            });
            // A cancelled dialog or an empty result returns without touching the disk.
            if (!confirm.Confirmed || confirm.Content == null)
                return;

            SaveToFile(confirm.Content.ToString());
        }

        async void SaveToFile(string fileName)
        {
            System.IO.FileStream stream;
            try
            {
                // FileMode.Create truncates an existing file or creates a new one; opening outside
                // the using lets open failures be reported on their own.
                stream = System.IO.File.Open(fileName, System.IO.FileMode.Create);
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException)
            {
                // Reported as the other file saves do: logged, then shown in the shell's error dialog.
                Belnevan.Client.Common.ErrorHandler.Log("Failed to save the report to file.", ex, nameof(SaveToFile));
                await CommonServiceLocator.ServiceLocator.Current.GetInstance<ProjectController>().RaiseErrorMessageAsync(
                    "Could not save report to " + fileName + ": " + ex.Message);
                return;
            }
            // Disposing the writer flushes it and closes the underlying stream.
            using (var sr = new System.IO.StreamWriter(stream))
            {
                await sr.WriteLineAsync("Table Type,ID,Name,Severity,Message");
                // Iterates the view rather than the raw list, so rows follow the sort order; a
                // conflict with no details writes no rows.
                foreach (TableError i in Conflicts)
                {
                    string prefix = $"{i.Original.StringObjectType},{i.Original.DisplayId},{i.Original.Name}";
                    foreach (var j in i.OrderedDetails)
                    {
                        await sr.WriteAsync(prefix);
                        await sr.WriteAsync(",");
                        await sr.WriteAsync(j.Severity.ToString());
                        await sr.WriteAsync(",");
                        await sr.WriteLineAsync(j.Message);
                    }
                }
            }
            // Reached only after every row has been written and the file closed.
            Global.NotificationMessage("Report saved to " + fileName);
        }
    }
}
