/*
 * Shows in a window the catalog items that a given object depends on, with each item's segments.
 * Either constructor appends the object's type, its id modulo 1000 and its name to the title, then
 * calls Setup. Setup makes the window its own DataContext, builds the close command and fills
 * grdUDOs. Dependency ids are matched against the leaves of the definition manager's catalog and
 * filtered to four data object types. The matches are loaded into a DataTable whose default view
 * feeds the grid, and closing disposes that table.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
   /// <summary>
   /// Interaction logic for Dependencies.xaml
   /// </summary>
   public partial class Dependencies : Window
   {
      #region fields

      private const string _DISPLAYID = "DisplayedID";
      private const string _ID = "ID";
      private const string _NAME = "Name";
      private const string _TYPE = "Type";
      private const string _UD = "User Defined";

      /// <summary>
      /// Table behind grdUDOs; it lives from PopulateSourceGridView until CloseWindow disposes it
      /// and clears the field.
      /// </summary>
      private DataTable _dt;
      private bool uniformSegments;
      private IObjectDefinitionManager _definitionManager;

      #endregion fields

      #region properties

      protected DelegateCommand _closeMe { get; set; }
      public System.Windows.Input.ICommand CloseMe => _closeMe;

      #endregion properties

      #region constructors

      public Dependencies(RPListItemVM item, bool uniformSegments, IEnumerable<Tuple<int, IList<string>>> dependencies, IObjectDefinitionManager definitionManager)
      {
         this.InitializeComponent();

         this.uniformSegments = uniformSegments;
         _definitionManager = definitionManager;

         var objectType = item.DataObjectType.Description();
         // The modulo keeps only the last three digits, e.g. RPID 12045 shows as 45; the
         // DisplayedID column uses the same rule.
         Title += string.Format(" ({0}: {1} - \"{2}\")", objectType, item.RPID % 1000, item.Name);
         Setup(dependencies);
      }

      public Dependencies(int id, string name, string type, bool uniformSegments, IEnumerable<Tuple<int, IList<string>>> dependencies, IObjectDefinitionManager definitionManager)
      {
         InitializeComponent();

         this.uniformSegments = uniformSegments;
         _definitionManager = definitionManager;

         Title += string.Format(" ({0}: {1} - \"{2}\")", type, id % 1000, name);
         Setup(dependencies);
      }

      #endregion constructors

      #region set-up methods

      public int WidthID { get; private set; }
      public int WidthName { get; private set; }
      public int WidthType { get; private set; }

      private void Setup(IEnumerable<Tuple<int, IList<string>>> dependencies)
      {
         // Setting DataContext to the window itself lets the XAML bindings reach CloseMe.
         this.DataContext = this;
         _closeMe = new DelegateCommand(CloseWindow);

         PopulateSourceGridView(dependencies);
      }

      private void PopulateSourceGridView(IEnumerable<Tuple<int, IList<string>>> dependencies)
      {
         // items which the selected item depends upon
         _dt = GetDataTableForUdoGrid(GetDependencyCatalogItems(dependencies));

         // hide segments column, if the portfolio has uniform segment definitions
         grdUDOs.Columns[4].Visibility = uniformSegments ? Visibility.Collapsed : Visibility.Visible;

         // refresh
         grdUDOs.ItemsSource = _dt.DefaultView;
      }

      private IEnumerable<Tuple<CatalogItem, IList<string>>> GetDependencyCatalogItems(IEnumerable<Tuple<int, IList<string>>> dependencies)
      {
         // collect leaves
         var catalog = _definitionManager.GetCatalogRoot().TraverseLeafs().ToDictionary(i => i.Id);

         foreach (var item in dependencies)
         {
            CatalogItem catalogItem;
            // Ids with no matching leaf are skipped without error, so the grid can have fewer rows
            // than there are dependencies.
            if (catalog.TryGetValue(item.Item1, out catalogItem))
            {
               yield return Tuple.Create(catalogItem, item.Item2);
            }
         }
      }

      private DataTable GetDataTableForUdoGrid(IEnumerable<Tuple<CatalogItem, IList<string>>> dependents)
      {
         DataTable dt = null;

         // ID holds the full id, DisplayedID holds the id modulo 1000, and Segments holds the
         // segment names.
         dt = new DataTable();
         dt.Columns.Add(_ID, typeof(Int32));
         dt.Columns.Add(_DISPLAYID, typeof(Int32));
         dt.Columns.Add(_NAME, typeof(string));
         dt.Columns.Add(_TYPE, typeof(string));
        
         dt.Columns.Add("Segments", typeof(string));

         foreach (var item in dependents)
         {
            // only support these types
            if (IsObjectRecognized(item.Item1.DataObjectType))
            {
               var row = dt.NewRow();

               row[_TYPE] = item.Item1.DataObjectType.Description();
               row[_ID] = item.Item1.Id;
               row[_DISPLAYID] = item.Item1.Id % 1000;
               row[_NAME] = item.Item1.Name;
               // Segments are separated by carriage returns, e.g. ["A","B"] gives "A\rB"; an empty
               // list gives an empty string.
               row["Segments"] = string.Join("\r", item.Item2);

               dt.Rows.Add(row);
            }
         }

         return dt;
      }

      /// <summary>
      /// Certain items like views are not recognized and thus shouldn't be returned
      /// </summary>
      /// <param name="dataObjectType">item type</param>
      /// <returns></returns>
      private bool IsObjectRecognized(DataObjectType dataObjectType)
      {
         // Only these four types return true; any other value falls through to false, and its rows
         // are left out of the grid.
         switch (dataObjectType)
         {
            case DataObjectType.Triangle:
            case DataObjectType.ExposureData:
            case DataObjectType.InitialExpectedLossRatio:
            case DataObjectType.DerivedInitialExpectedLossRatioWeight:
               return true;
         }

         return false;
      }

      #endregion set-up methods

      #region command methods

      private void CloseWindow()
      {
         // The table is disposed and the field cleared, and only then is the window closed.
         _dt.Dispose();
         _dt = null;

         this.Close();
      }
      #endregion command methods
   }
}
