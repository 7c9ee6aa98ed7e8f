/*
 * Tests the method editor's view model by driving it as the column grid would and then reading
 * back what the ObjectDefinitionManager stored. Each test opens a fresh engine project with
 * NewProject inside a using block, so the project is released even when an assert fails. Inside
 * that block, AddPaid registers a "Paid" array that formulas can refer to. Times and AddColumn
 * build columns through the same InsertAfter command the grid uses. CommitChanges is the only step
 * that writes to the manager. The tests then check its return value, the ChangesCommitted and
 * ErrorOccurred events, and the catalog. Belonging to the "XEngine" xUnit collection keeps these
 * tests from running in parallel with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Services;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The method editor's view model: columns inserted and deleted as the column grid asks, and
    /// definitions stored through the ObjectDefinitionManager over the engine stand-in.
    /// </summary>
    [Collection("XEngine")]
    public class MethodDefinitionTests
    {
        /// <summary>
        /// The engine project is returned as an IDisposable so callers can scope it with using; the
        /// arguments are the same in every test here.
        /// </summary>
        private static IDisposable NewProject() => XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false);

        /// <summary>
        /// Adds a two-dimensional numeric array with id 501, name "Paid" and short name "PD", with
        /// an empty formula. Methods created later also take 501 as their first id, so ids are
        /// counted per object type.
        /// </summary>
        private static CatalogItem AddPaid(ObjectDefinitionManager odm) =>
            odm.CreateNewArray(501, "Paid", "PD", ValueShape.TwoD, DisplayType.Number, 0, new List<FormulaToken>(), false, false);

        /// <summary>
        /// Builds the three tokens "table * factor". The table token carries the name plus "DO" and
        /// the catalog id, and it prints as the quoted name, so Times(paid, "3") reads "\"Paid\" *
        /// 3" once stored.
        /// </summary>
        private static FormulaToken[] Times(CatalogItem table, string factor) =>
            new[] { new FormulaToken(table.Name, "DO" + table.Id), new FormulaToken("*"), new FormulaToken(factor) };

        private static void AddColumn(MethodDefinitionVM vm, string name, IList<FormulaToken> formula)
        {
            // InsertAfter adds the column after the current selection and selects it, which is why
            // the next lines can fill in SelectedColumn.
            vm.InsertAfter.Execute(null);
            // Mono's WindowsBase refuses null for a dependency property, so none is left null.
            vm.SelectedColumn.Name = name;
            vm.SelectedColumn.Header = name;
            vm.SelectedColumn.Formula = formula ?? FormulaToken.Empty;
        }

        [Fact]
        public void New_method_is_created_with_its_columns_ultimate_and_type()
        {
            using (NewProject())
            {
                var odm = new ObjectDefinitionManager();
                var paid = AddPaid(odm);
                var updates = new List<CatalogUpdate>();
                var committed = 0;
                // No stored definition is passed, so the view model starts as a new, empty method
                // with no columns.
                var vm = new MethodDefinitionVM(odm, DataObjectType.Method) { Name = "Paid x2", ShortName = "PX2", MethodType = MethodType.Loss };
                vm.ChangesCommitted += (s, e) => committed++;
                AddColumn(vm, "Double", Times(paid, "2"));
                AddColumn(vm, "Triple", Times(paid, "3"));
                // Marking the second column as the ultimate is stored as UltimateIndex 1.
                vm.Columns[1].IsUltimate = true;

                int id;
                // The subscription lives only for the commit, so the list holds just the updates
                // caused by CommitChanges.
                using (odm.CatalogUpdated.Subscribe(updates.Add))
                {
                    id = vm.CommitChanges();
                }

                // Committing gives the new method its object id; 501 is the first free method id
                // in a fresh project.
                Assert.Equal(501, vm.ObjectId);
                Assert.Equal(1, committed);
                // Exactly one catalog update is raised, and it refers to the id that CommitChanges
                // returned.
                Assert.Equal(id, Assert.Single(updates).Reference.RPID);
                var stored = odm.GetMethodDefinition(id);
                Assert.Equal(("Paid x2", "PX2", 1, (int)MethodType.Loss), (stored.Name, stored.ShortName, stored.UltimateIndex.Value, stored.MethodType));
                Assert.Equal(new[] { "Double", "Triple" }, stored.Columns.Select(c => c.Name));
                Assert.Equal("\"Paid\" * 3", FormulaToken.ToString(stored.Columns[1].Formula, true));
                // Looking the entry up with DataObjectType.None still finds it, and reports it as
                // a Method.
                Assert.Equal(DataObjectType.Method, odm.GetCatalogEntry(id, DataObjectType.None).DataObjectType);
            }
        }

        [Fact]
        public void Columns_are_inserted_and_deleted_at_the_selection_which_follows_them()
        {
            using (NewProject())
            {
                // No table or commit is needed here because every formula stays empty; only the
                // order of the columns and the selection are checked.
                var vm = new MethodDefinitionVM(new ObjectDefinitionManager(), DataObjectType.ReportMethod);
                AddColumn(vm, "A", null);
                AddColumn(vm, "C", null);
                // With "C" selected at index 1, InsertBefore puts the new column at index 1,
                // pushes "C" to 2 and selects the new column.
                vm.InsertBefore.Execute(null);
                vm.SelectedColumn.Name = "B";
                Assert.Equal(1, vm.SelectedColumnIndex);
                // Selecting "C" at index 2 and inserting after it adds "D" at index 3, giving A,
                // B, C, D.
                vm.SelectedColumnIndex = 2;
                vm.InsertAfter.Execute(null);
                vm.SelectedColumn.Name = "D";
                Assert.Equal(new[] { "A", "B", "C", "D" }, vm.Columns.Select(c => c.Name));

                // Deleting the last column selects the one before; deleting in the middle keeps
                // the position; with nothing left nothing is selected.
                vm.Delete.Execute(null);
                // "D" was the last column at index 3, so after the delete the selection falls back
                // to "C" at index 2.
                Assert.Equal(("C", 2), (vm.SelectedColumn.Name, vm.SelectedColumnIndex));
                vm.SelectedColumnIndex = 0;
                vm.Delete.Execute(null);
                // Deleting "A" at index 0 leaves "B" at index 0 and keeps the selection there.
                Assert.Equal(("B", 0), (vm.SelectedColumn.Name, vm.SelectedColumnIndex));
                vm.Delete.Execute(null);
                // After two more deletes at index 0, "B" and then "C" are removed and the list is
                // empty.
                vm.Delete.Execute(null);
                Assert.Equal(-1, vm.SelectedColumnIndex);
                Assert.Null(vm.SelectedColumn);
                Assert.Empty(vm.Columns);
            }
        }

        [Fact]
        public void Stored_method_is_updated_in_place_and_a_renamed_column_is_renamed_in_formulas()
        {
            using (NewProject())
            {
                var odm = new ObjectDefinitionManager();
                var paid = AddPaid(odm);
                // The stored method has two columns with ids 7 and 8. Column 8 refers to column 7
                // by id and ends with a bare "*".
                var ci = odm.CreateNewMethod(new MethodDefinition
                {
                    Id = 501, Name = "Paid LDF", ShortName = "PLDF", MethodType = (int)MethodType.Loss, UltimateIndex = 0,
                    Columns = new List<ColumnDefinition>
                    {
                        new ColumnDefinition { Id = 7, Name = "Paid", Header = "", Formula = Times(paid, "1") },
                        new ColumnDefinition { Id = 8, Name = "Ult", Header = "", Formula = new[] { new FormulaToken("Paid", 7, DataObjectCategory.Column), new FormulaToken("*") } }
                    }
                });

                // The view model loads the stored definition with false as its last argument; the
                // copy test passes true. Setting ObjectId to the catalog id makes CommitChanges
                // write back to that same entry.
                var vm = new MethodDefinitionVM(odm, DataObjectType.Method, odm.GetMethodDefinition(ci.Id), false) { ObjectId = ci.Id };
                var gridRefreshes = 0;
                // Counts how often the view model asks the column grid to refresh.
                vm.UpdateColumnDefinitionsGridCallBack = () => gridRefreshes++;
                // The stored formulas are checked on loading: the second one ends with an operator.
                Assert.Equal(new[] { true, false }, vm.Columns.Select(c => c.IsValid));
                Assert.True(vm.Columns[0].IsUltimate);

                // The first column is selected after loading, so this renames the column with id
                // 7.
                vm.SelectedColumn.Name = "Paid to date";
                vm.CheckColumns = true;
                // Formulas are matched by column id 7, not by the old name. The call refreshes the
                // grid once and clears CheckColumns, which was set just before.
                vm.UpdateFormulasDueToColumnNameChange("Paid to date", 7);
                Assert.Equal("\"Paid to date\" *", vm.Columns[1].FormulaString);
                Assert.Equal(1, gridRefreshes);
                Assert.False(vm.CheckColumns);

                // Removing the column whose formula is not valid leaves only "Paid to date", which
                // is still the ultimate at index 0.
                vm.SelectedColumnIndex = 1;
                vm.Delete.Execute(null);
                vm.Name = "Paid development";
                // The commit updates the existing entry, so the same id comes back.
                Assert.Equal(ci.Id, vm.CommitChanges());
                var stored = odm.GetMethodDefinition(ci.Id);
                Assert.Equal(("Paid development", "Paid to date", 0), (stored.Name, Assert.Single(stored.Columns).Name, stored.UltimateIndex.Value));
            }
        }

        [Fact]
        public void Copy_of_a_method_takes_the_next_id_and_names_not_in_use()
        {
            using (NewProject())
            {
                var odm = new ObjectDefinitionManager();
                var paid = AddPaid(odm);
                var original = new MethodDefinitionVM(odm, DataObjectType.Method) { Name = "Paid LDF", ShortName = "PLDF", MethodType = MethodType.Loss };
                AddColumn(original, "Paid", Times(paid, "1"));
                // The original is committed first and takes method id 501.
                var id = original.CommitChanges();

                // Loading with true and then calling SetupReplication gives the copy the next free
                // id, 502, and appends " - Copy" to both its name and its short name.
                var copy = new MethodDefinitionVM(odm, DataObjectType.Method, odm.GetMethodDefinition(id), true);
                copy.SetupReplication();
                Assert.Equal((502, "Paid LDF - Copy", "PLDF - Copy"), (copy.ObjectId, copy.Name, copy.ShortName));
                var copyId = copy.CommitChanges();

                // The copy is stored as a separate entry: the original's name is unchanged and the
                // copy carries its own copy of the column.
                Assert.NotEqual(id, copyId);
                Assert.Equal("Paid LDF", odm.GetMethodDefinition(id).Name);
                Assert.Equal("Paid", Assert.Single(odm.GetMethodDefinition(copyId).Columns).Name);
            }
        }

        [Theory]
        // A column must have a formula; the engine's check says why not.
        [InlineData("empty", "Column 'Ult': The formula is empty.")]
        // A formula may not use a column that was deleted.
        [InlineData("deleted", "Referenced id is not found for column 'Gone'")]
        // The name of another method may not be taken.
        [InlineData("name", "Name already in use. Please use an alternative name.")]
        public void Method_that_cannot_be_stored_is_reported_and_nothing_is_created(string fault, string message)
        {
            using (NewProject())
            {
                var odm = new ObjectDefinitionManager();
                var paid = AddPaid(odm);
                // The method "Other" holds id 501, so a failed commit must leave the next method
                // id at 502.
                odm.CreateNewMethod(new MethodDefinition { Id = 501, Name = "Other", ShortName = "OTH", MethodType = 1, Columns = new List<ColumnDefinition>() });
                var vm = new MethodDefinitionVM(odm, DataObjectType.Method) { Name = fault == "name" ? "Other" : "Mine", MethodType = MethodType.Loss };
                var errors = new List<string>();
                // Commit errors arrive through this event rather than as exceptions, and the test
                // keeps each error's message.
                vm.ErrorOccurred += (s, e) => errors.Add(e.GetException().Message);
                AddColumn(vm, "Gone", Times(paid, "2"));
                // The first column's id is read before the second insert moves the selection.
                var gone = vm.SelectedColumn.Id;
                AddColumn(vm, "Ult", fault == "empty" ? null : Times(paid, "3"));
                if (fault == "deleted")
                {
                    // The "Ult" formula now refers to "Gone" by id. Deleting "Gone" at index 0
                    // then leaves that reference with nothing to point to.
                    vm.SelectedColumn.Formula = new[] { new FormulaToken("Gone", gone, DataObjectCategory.Column) };
                    vm.SelectedColumnIndex = 0;
                    vm.Delete.Execute(null);
                }

                // CommitChanges returns 0 when the method could not be stored, and exactly one
                // error is reported.
                Assert.Equal(0, vm.CommitChanges());
                Assert.Equal(message, Assert.Single(errors));
                // The next method id is still 502, so the failed commit used up no id.
                Assert.Equal(502, odm.GetNextIndex(DataObjectType.Method, 501));
            }
        }
    }
}
