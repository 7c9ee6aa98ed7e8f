using System;
using System.ComponentModel;
using Belnevan.Client.Common;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
   /// <summary>
   /// Holds the Residual Relativity data.
   /// </summary>
   public class ResidualRelativities : Table, IResidualGraph
   {
      /// <summary>
      /// Contains the base data structure for the owning ResidualRelativities class. 
      /// Contains the hetero relativities - which is client specific (by LOB/Classification).
      /// </summary>
      public class ClassificationDataSet : Model.TableWrapper<ResidualRelativities>, IClassificationDataSet
      {
         /// <summary>
         /// Constructor
         /// <param name="owner">Parent object</param>
         /// </summary>
         public ClassificationDataSet(ResidualRelativities owner, string title) : base(owner, title) { }

         /// <summary>
         /// The hetero 'adjustment' for each development age.
         /// </summary>
         public double[,] HeteroRelativities { get; set; }

         /// <summary>
         /// Property to retrieve development age array
         /// </summary>
         public int[] DevAge { get { return _owner.DevAge; } }

         /// <summary>
         /// This property appends additional user supplied information to the data.
         /// </summary>
         public string CompositeTitle { get; set; }

         /// <summary>
         /// Should the graph use the hetero relativities
         /// </summary>
         public bool UsesHetero
         {
            // Always true, so every graph built from these data sets applies the hetero
            // relativities.
            get { return true; }
         }
      }

      /// <summary>
      /// The data set shown by a residual relativity graph.
      /// </summary>
      public interface IClassificationDataSet : IResidualGraph, INotifyPropertyChanged
      {
         /// <summary>
         /// Get the hetero value
         /// </summary>
         double[,] HeteroRelativities { get; }

         /// <summary>
         /// Should the graph use the hetero relativities
         /// </summary>
         bool UsesHetero { get; }
      }

      #region fields
      readonly ClassificationDataSet _paid;
      readonly ClassificationDataSet _incurred;
      #endregion

      #region constructor
      /// <summary>
      /// Constructor
      /// </summary>
      public ResidualRelativities()
      {
         // {0} is a format placeholder in the title, filled in later with the hetero adjustment
         // label.
         _paid = new ClassificationDataSet(this, "ODP Bootstrap Residual Relativity Graphs ({0} Hetero Adjustment) – Paid Loss");
         _incurred = new ClassificationDataSet(this, "ODP Bootstrap Residual Relativity Graphs ({0} Hetero Adjustment) – Incurred Loss");
      }
      #endregion

      /// <summary>
      /// Contructor
      /// </summary>
      /// <param name="theMyLOB">Parent Object</param>
      /// <param name="initAction">Initialization Method</param>
      public ResidualRelativities(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
      {
         // Both constructors build the paid and incurred data sets, so Paid and Incd always have a
         // value, while their matrices start as null.
         _paid = new ClassificationDataSet(this, "ODP Bootstrap Residual Relativity Graphs ({0} Hetero Adjustment) – Paid Loss");
         _incurred = new ClassificationDataSet(this, "ODP Bootstrap Residual Relativity Graphs ({0} Hetero Adjustment) – Incurred Loss");

         SetToDefaultValues();
         this.CalculationsON = true;
      }

      /// <summary>
      /// This method serializes the data in the Matlab object
      /// </summary>
      /// <param name="serializer"></param>
      /// <param name="isLoading"></param>
      public override void Serialize(Serializer serializer, bool isLoading)
      {
         // LOAD SAVE DATA
         serializer.Serialize(()=> this.PaidHeteroRelativities, "");
         // Both matrices are saved under an empty name, so their order on load must match their
         // order on save.
         serializer.Serialize(()=> this.IncdHeteroRelativities, "");
      } // END Serialize

      protected override eDataObjectType _ExportID { get { return eDataObjectType.ResidualRelative_Graphs; } }

      public override bool RenderToExcel()
      {
         return true;
      }

      public int[] DevAge { get; private set; }

      public ResidualRelativities.IClassificationDataSet Paid { get { return _paid; } }

      public ResidualRelativities.IClassificationDataSet Incd { get { return _incurred; } }

      public double[,] PaidHeteroRelativities
      {
         get { return _paid.HeteroRelativities; }
         set { _paid.HeteroRelativities = value; }
      }
      public double[,] IncdHeteroRelativities
      {
         get { return _incurred.HeteroRelativities; }
         set { _incurred.HeteroRelativities = value; }
      }

      /// <summary>
      /// This method resets all object data to its default values.
      /// </summary>
      public override void SetToDefaultValues()
      {
         base.SetToDefaultValues();
         // Without a project structure DevAge keeps its previous value, which is null on a new
         // object.
         if (this.ObjectManager.ProjectStructure != null)
         {
            this.DevAge = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
         }
      }

      public override bool AddToMatlabInput(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
      {
         string KeyName = null;
         string KeyValue = null;

         KeyName = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "DEV_AGE";
         // DevAge is sent with every request but is skipped on load, because it always comes from
         // the live project structure.
         KeyValue = this.DevAge.N_ToRowVectorString();
         KVPInfo.AddOrUpdate(KeyName, KeyValue);

         KeyName = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidHeteroRelativities";
         KeyValue = this.PaidHeteroRelativities.N_ToMatrixString();
         KVPInfo.AddOrUpdate(KeyName, KeyValue);

         KeyName = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "IncdHeteroRelativities";
         KeyValue = this.IncdHeteroRelativities.N_ToMatrixString();
         KVPInfo.AddOrUpdate(KeyName, KeyValue);

         return base.AddToMatlabInput(KVPInfo, SegmentIndex);
      }

      public override bool LoadFromMatlabResults(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
      {
         string KeyName = null;
         string KeyValue = null;

         // skip DEV_AGE

         KeyName = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidHeteroRelativities";
         // A missing key keeps the current matrix instead of clearing it.
         if (KVPInfo.ContainsKey(KeyName))
         {
            KeyValue = KVPInfo[KeyName];
            this.PaidHeteroRelativities = KeyValue.DoubleMatrixFromString();
         }

         KeyName = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "IncdHeteroRelativities";
         if (KVPInfo.ContainsKey(KeyName))
         {
            KeyValue = KVPInfo[KeyName];
            this.IncdHeteroRelativities = KeyValue.DoubleMatrixFromString();
         }

         return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
      }

      /// <summary>
      /// Recalculate the graph data using new values
      /// </summary>
      /// <param name="OverrideDirtyFlag">see <see cref="Model.Table.ReCalculate"/></param>
      /// <returns><see cref="Model.Table.ReCalculate"/></returns>
      public override bool ReCalculate(bool OverrideDirtyFlag = false)
      {
         if (ObjectManager.ProjectStructure != null)
         {
            // DevAge is refreshed before the base recalculation so the graphs use the current
            // development ages.
            DevAge = this.ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
         }

         return base.ReCalculate(OverrideDirtyFlag);
      }

      public override void RemoveServiceProvidedData(bool includeAssumptions)
      {
         // A null matrix stays null because there is no shape to copy.
         if (this.PaidHeteroRelativities != null)
         {
            // The matrix keeps its shape but is filled with NaN, so the graph stays the same size
            // and shows no data. For example, a 10×10 matrix becomes a 10×10 matrix of NaN.
            this.PaidHeteroRelativities = NovusShapeConversions.N_NewMatrix(this.PaidHeteroRelativities.GetLength(0), this.PaidHeteroRelativities.GetLength(1), double.NaN);
         }
         if (this.IncdHeteroRelativities != null)
         {
            this.IncdHeteroRelativities = NovusShapeConversions.N_NewMatrix(this.IncdHeteroRelativities.GetLength(0), this.IncdHeteroRelativities.GetLength(1), double.NaN);
         }

         base.RemoveServiceProvidedData(includeAssumptions);
      }
   }
}
