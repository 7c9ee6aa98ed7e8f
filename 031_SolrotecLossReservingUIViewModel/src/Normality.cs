/*
 * Holds the normality and box-plot results for two loss sets, paid and incurred, and moves them
 * between this table, a string-keyed exchange dictionary and the serializer. Each set is a nested
 * ClassificationDataSet owned by the table. The many flat Paid… and Incd… properties only forward
 * to one of the two sets, and all persistence code goes through those names. AddToMatlabInput
 * writes every value under a segment-prefixed key, LoadFromMatlabResults reads back whichever of
 * those keys are present, and Serialize lists the same properties in the same order.
 * SetToDefaultValues and RemoveServiceProvidedData return both sets to their NaN and zero defaults
 * through ResetValues, so both sets must exist before the first reset.
 */
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using SyvaLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel
{
  /// <summary>
  /// A Table subclass whose only state of its own is the two data sets. In the exchange and removal
  /// overrides the base call comes after this class's own work, while SetToDefaultValues calls the
  /// base first.
  /// </summary>
  public class Normality : Table
  {
    /// <summary>
    /// Paid-loss results. This field is assigned only in the constructors, so every forwarding
    /// property reaches the same instance for the table's lifetime.
    /// </summary>
    private ClassificationDataSet _paid;
    /// <summary>
    /// Incurred-loss counterpart of _paid, built the same way with its own title. Every Incd…
    /// property and Incd… exchange key maps to this set.
    /// </summary>
    private ClassificationDataSet _incurred;

    /// <summary>
    /// Read-only view for consumers. The interface declares getters only, so holders of this
    /// reference read results while writes go through this table's forwarding setters.
    /// </summary>
    public IClassificationDataSet Paid => _paid;
    /// <summary>
    /// Exposes the incurred set under the same Incd prefix that the flat properties and the
    /// exchange keys use.
    /// </summary>
    public IClassificationDataSet Incd => _incurred;

    /// <summary>
    /// The After normality group for the paid set. Each getter and setter reads or writes the
    /// same-named member of _paid, so there is no second copy to keep in sync. The property name
    /// also serves as the suffix of its exchange key.
    /// </summary>
    public double[] PaidNormDataAfterLineEnd1
    {
      get => _paid.NormDataAfterLineEnd1;
      set => _paid.NormDataAfterLineEnd1 = value;
    }
    public double[] PaidNormDataAfterLineEnd2
    {
      get => _paid.NormDataAfterLineEnd2;
      set => _paid.NormDataAfterLineEnd2 = value;
    }
    public double[] PaidNormDataAfterLineX
    {
      get => _paid.NormDataAfterLineX;
      set => _paid.NormDataAfterLineX = value;
    }
    public double[] PaidNormDataAfterLineY
    {
      get => _paid.NormDataAfterLineY;
      set => _paid.NormDataAfterLineY = value;
    }
    /// <summary>
    /// The sample count is an int and resets to 0 rather than NaN, so a fresh object reports 0
    /// here.
    /// </summary>
    public int PaidNormDataAfterN
    {
      get => _paid.NormDataAfterN;
      set => _paid.NormDataAfterN = value;
    }
    public double PaidNormDataAfterPValue
    {
      get => _paid.NormDataAfterPValue;
      set => _paid.NormDataAfterPValue = value;
    }
    public double PaidNormDataAfterRSqr
    {
      get => _paid.NormDataAfterRSqr;
      set => _paid.NormDataAfterRSqr = value;
    }
    /// <summary>
    /// The Prior group for the paid set mirrors the After group member for member: four arrays, a
    /// count, a p-value and an R-squared value.
    /// </summary>
    public double[] PaidNormDataPriorLineEnd1
    {
      get => _paid.NormDataPriorLineEnd1;
      set => _paid.NormDataPriorLineEnd1 = value;
    }
    public double[] PaidNormDataPriorLineEnd2
    {
      get => _paid.NormDataPriorLineEnd2;
      set => _paid.NormDataPriorLineEnd2 = value;
    }
    public double[] PaidNormDataPriorLineX
    {
      get => _paid.NormDataPriorLineX;
      set => _paid.NormDataPriorLineX = value;
    }
    public double[] PaidNormDataPriorLineY
    {
      get => _paid.NormDataPriorLineY;
      set => _paid.NormDataPriorLineY = value;
    }
    public int PaidNormDataPriorN
    {
      get => _paid.NormDataPriorN;
      set => _paid.NormDataPriorN = value;
    }
    public double PaidNormDataPriorPValue
    {
      get => _paid.NormDataPriorPValue;
      set => _paid.NormDataPriorPValue = value;
    }
    public double PaidNormDataPriorRSqr
    {
      get => _paid.NormDataPriorRSqr;
      set => _paid.NormDataPriorRSqr = value;
    }

    /// <summary>
    /// Incurred counterparts of the fourteen paid normality properties above, in the same order,
    /// forwarding to _incurred instead.
    /// </summary>
    public double[] IncdNormDataAfterLineEnd1
    {
      get => _incurred.NormDataAfterLineEnd1;
      set => _incurred.NormDataAfterLineEnd1 = value;
    }
    public double[] IncdNormDataAfterLineEnd2
    {
      get => _incurred.NormDataAfterLineEnd2;
      set => _incurred.NormDataAfterLineEnd2 = value;
    }
    public double[] IncdNormDataAfterLineX
    {
      get => _incurred.NormDataAfterLineX;
      set => _incurred.NormDataAfterLineX = value;
    }
    public double[] IncdNormDataAfterLineY
    {
      get => _incurred.NormDataAfterLineY;
      set => _incurred.NormDataAfterLineY = value;
    }
    public int IncdNormDataAfterN
    {
      get => _incurred.NormDataAfterN;
      set => _incurred.NormDataAfterN = value;
    }
    public double IncdNormDataAfterPValue
    {
      get => _incurred.NormDataAfterPValue;
      set => _incurred.NormDataAfterPValue = value;
    }
    public double IncdNormDataAfterRSqr
    {
      get => _incurred.NormDataAfterRSqr;
      set => _incurred.NormDataAfterRSqr = value;
    }
    public double[] IncdNormDataPriorLineEnd1
    {
      get => _incurred.NormDataPriorLineEnd1;
      set => _incurred.NormDataPriorLineEnd1 = value;
    }
    public double[] IncdNormDataPriorLineEnd2
    {
      get => _incurred.NormDataPriorLineEnd2;
      set => _incurred.NormDataPriorLineEnd2 = value;
    }
    public double[] IncdNormDataPriorLineX
    {
      get => _incurred.NormDataPriorLineX;
      set => _incurred.NormDataPriorLineX = value;
    }
    public double[] IncdNormDataPriorLineY
    {
      get => _incurred.NormDataPriorLineY;
      set => _incurred.NormDataPriorLineY = value;
    }
    public int IncdNormDataPriorN
    {
      get => _incurred.NormDataPriorN;
      set => _incurred.NormDataPriorN = value;
    }
    public double IncdNormDataPriorPValue
    {
      get => _incurred.NormDataPriorPValue;
      set => _incurred.NormDataPriorPValue = value;
    }
    public double IncdNormDataPriorRSqr
    {
      get => _incurred.NormDataPriorRSqr;
      set => _incurred.NormDataPriorRSqr = value;
    }
    /// <summary>
    /// Box-plot matrices for both sets. They are rectangular double[,] values, so the exchange code
    /// writes them with N_ToMatrixString and reads them with DoubleMatrixFromString rather than the
    /// vector helpers.
    /// </summary>
    public double[,] PaidBoxAfterOutlierList
    {
      get => _paid.BoxAfterOutlierList;
      set => _paid.BoxAfterOutlierList = value;
    }
    public double[,] PaidBoxAfterPlotInfo
    {
      get => _paid.BoxAfterPlotInfo;
      set => _paid.BoxAfterPlotInfo = value;
    }
    public double[,] PaidBoxPriorOutlierList
    {
      get => _paid.BoxPriorOutlierList;
      set => _paid.BoxPriorOutlierList = value;
    }
    public double[,] PaidBoxPriorPlotInfo
    {
      get => _paid.BoxPriorPlotInfo;
      set => _paid.BoxPriorPlotInfo = value;
    }

    public double[,] IncdBoxAfterOutlierList
    {
      get => _incurred.BoxAfterOutlierList;
      set => _incurred.BoxAfterOutlierList = value;
    }
    public double[,] IncdBoxAfterPlotInfo
    {
      get => _incurred.BoxAfterPlotInfo;
      set => _incurred.BoxAfterPlotInfo = value;
    }
    public double[,] IncdBoxPriorOutlierList
    {
      get => _incurred.BoxPriorOutlierList;
      set => _incurred.BoxPriorOutlierList = value;
    }
    public double[,] IncdBoxPriorPlotInfo
    {
      get => _incurred.BoxPriorPlotInfo;
      set => _incurred.BoxPriorPlotInfo = value;
    }
    /// <summary>
    /// Fit values for the incurred set: the Aic, Bic, Mu, Sigma, RSS and scale values, all scalar
    /// doubles that reset to NaN. Unlike the normality block, here the incurred group comes before
    /// the paid one, and the exchange and Serialize code follow that same order.
    /// </summary>
    public double IncdAicPrior
    {
      get => _incurred.AicPrior;
      set => _incurred.AicPrior = value;
    }
    public double IncdBicPrior
    {
      get => _incurred.BicPrior;
      set => _incurred.BicPrior = value;
    }
    public double IncdAicAfter
    {
      get => _incurred.AicAfter;
      set => _incurred.AicAfter = value;
    }
    public double IncdBicAfter
    {
      get => _incurred.BicAfter;
      set => _incurred.BicAfter = value;
    }
    public double IncdPriorMu
    {
      get => _incurred.PriorMu;
      set => _incurred.PriorMu = value;
    }
    public double IncdPriorSigma
    {
      get => _incurred.PriorSigma;
      set => _incurred.PriorSigma = value;
    }
    public double IncdAfterMu
    {
      get => _incurred.AfterMu;
      set => _incurred.AfterMu = value;
    }
    public double IncdAfterSigma
    {
      get => _incurred.AfterSigma;
      set => _incurred.AfterSigma = value;
    }
    public double IncdPriorRSS
    {
      get => _incurred.PriorRSS;
      set => _incurred.PriorRSS = value;
    }
    public double IncdAfterRSS
    {
      get => _incurred.AfterRSS;
      set => _incurred.AfterRSS = value;
    }
    public double IncdScaleParameter
    {
      get => _incurred.ScaleParameter;
      set => _incurred.ScaleParameter = value;
    }
    /// <summary>
    /// Paid counterparts of the eleven incurred scalars above, listed in the same order.
    /// </summary>
    public double PaidAicPrior
    {
      get => _paid.AicPrior;
      set => _paid.AicPrior = value;
    }
    public double PaidBicPrior
    {
      get => _paid.BicPrior;
      set => _paid.BicPrior = value;
    }
    public double PaidAicAfter
    {
      get => _paid.AicAfter;
      set => _paid.AicAfter = value;
    }
    public double PaidBicAfter
    {
      get => _paid.BicAfter;
      set => _paid.BicAfter = value;
    }
    public double PaidPriorMu
    {
      get => _paid.PriorMu;
      set => _paid.PriorMu = value;
    }
    public double PaidPriorSigma
    {
      get => _paid.PriorSigma;
      set => _paid.PriorSigma = value;
    }
    public double PaidAfterMu
    {
      get => _paid.AfterMu;
      set => _paid.AfterMu = value;
    }
    public double PaidAfterSigma
    {
      get => _paid.AfterSigma;
      set => _paid.AfterSigma = value;
    }
    public double PaidPriorRSS
    {
      get => _paid.PriorRSS;
      set => _paid.PriorRSS = value;
    }
    public double PaidAfterRSS
    {
      get => _paid.AfterRSS;
      set => _paid.AfterRSS = value;
    }
    public double PaidScaleParameter
    {
      get => _paid.ScaleParameter;
      set => _paid.ScaleParameter = value;
    }

    /// <summary>
    /// Parameterless constructor. It builds both sets, resets everything, and only then turns
    /// calculations on.
    /// </summary>
    public Normality() : base()
    {
      // The data sets must be assigned before SetToDefaultValues runs, because that override calls
      // ResetValues on both and would throw NullReferenceException on a null field. Each title
      // contains a {0} composite-format placeholder that is not filled in here.
      _paid = new ClassificationDataSet(this, "ODP Bootstrap Normality & Box-Whisker Plots ({0} Hetero Adjustment) – Paid Loss");
      _incurred = new ClassificationDataSet(this, "ODP Bootstrap Normality & Box-Whisker Plots ({0} Hetero Adjustment) – Incurred Loss");

      // The data-set constructors have already reset their own members, so those fields are reset
      // twice. This second pass also applies the base table's defaults.
      SetToDefaultValues();
      // Set last, once every value holds its default, so the flag only becomes true on a fully
      // initialised table.
      CalculationsON = true;
    }
    /// <summary>
    /// Segment-bound constructor. It passes the segment and init action to the Table base, then
    /// repeats exactly the steps of the parameterless constructor, so any change to one needs the
    /// same change in the other.
    /// </summary>
    public Normality(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
    {
      _paid = new ClassificationDataSet(this, "ODP Bootstrap Normality & Box-Whisker Plots ({0} Hetero Adjustment) – Paid Loss");
      _incurred = new ClassificationDataSet(this, "ODP Bootstrap Normality & Box-Whisker Plots ({0} Hetero Adjustment) – Incurred Loss");

      SetToDefaultValues();
      CalculationsON = true;
    }
    /// <summary>
    /// Reports Normality_Graphs as this table's export type. The value is fixed and does not depend
    /// on the loaded data.
    /// </summary>
    protected override eDataObjectType _ExportID { get { return eDataObjectType.Normality_Graphs; } }
    /// <summary>
    /// Returns true unconditionally, so a table still at its NaN defaults is reported the same way
    /// as one holding results.
    /// </summary>
    public override bool RenderToExcel()
    {
      return true;
    }
    /// <summary>
    /// Applies the base defaults first, then both data sets. The constructors and
    /// RemoveServiceProvidedData rely on this to clear every result field.
    /// </summary>
    public override void SetToDefaultValues()
    {
      base.SetToDefaultValues();

      // ResetValues assigns newly allocated line-end arrays rather than clearing them in place, so
      // an array obtained earlier from a getter keeps its old values.
      _paid.ResetValues();
      _incurred.ResetValues();
    }
    /// <summary>
    /// Writes every result of both sets into KVPInfo under the key CreateLOBPrefix(SegmentIndex)
    /// plus the property name, then defers to the base. This class adds no failure path of its own,
    /// so the returned bool is whatever the base returns.
    /// </summary>
    public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, Int32 SegmentIndex = ModelExtensions.NoneIndex)
    {
      // Key and Value are reused for every entry. Each block assigns both before use, so nothing
      // carries over from one entry to the next.
      string Key = null;
      string @Value = null;

      // The prefix is recomputed for every key. With a segment prefix p, this entry is stored as p
      // + "PaidNormDataAfterLineEnd1". The default NoneIndex goes through CreateLOBPrefix like any
      // other index.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineEnd1";
      // Arrays go out through N_ToRowVectorString. After a reset this one holds two NaN values,
      // and those are written as they are.
      Value = PaidNormDataAfterLineEnd1.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineEnd2";
      Value = PaidNormDataAfterLineEnd2.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineX";
      Value = PaidNormDataAfterLineX.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineY";
      Value = PaidNormDataAfterLineY.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterN";
      // Int and double scalars use N_ToScalarString. A freshly reset table sends 0 for this count
      // and NaN for the p-value and R-squared that follow.
      Value = PaidNormDataAfterN.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterPValue";
      Value = PaidNormDataAfterPValue.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterRSqr";
      Value = PaidNormDataAfterRSqr.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineEnd1";
      Value = PaidNormDataPriorLineEnd1.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineEnd2";
      Value = PaidNormDataPriorLineEnd2.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineX";
      Value = PaidNormDataPriorLineX.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineY";
      Value = PaidNormDataPriorLineY.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorN";
      Value = PaidNormDataPriorN.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorPValue";
      Value = PaidNormDataPriorPValue.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorRSqr";
      Value = PaidNormDataPriorRSqr.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      // Incurred normality values follow the paid ones with the same suffixes, so each Paid… key
      // has an Incd… partner that differs only in that prefix.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineEnd1";
      Value = IncdNormDataAfterLineEnd1.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineEnd2";
      Value = IncdNormDataAfterLineEnd2.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineX";
      Value = IncdNormDataAfterLineX.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineY";
      Value = IncdNormDataAfterLineY.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterN";
      Value = IncdNormDataAfterN.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterPValue";
      Value = IncdNormDataAfterPValue.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterRSqr";
      Value = IncdNormDataAfterRSqr.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineEnd1";
      Value = IncdNormDataPriorLineEnd1.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineEnd2";
      Value = IncdNormDataPriorLineEnd2.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineX";
      Value = IncdNormDataPriorLineX.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineY";
      Value = IncdNormDataPriorLineY.N_ToRowVectorString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorN";
      Value = IncdNormDataPriorN.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorPValue";
      Value = IncdNormDataPriorPValue.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorRSqr";
      Value = IncdNormDataPriorRSqr.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      // Box-plot matrices are written whole, paid set then incurred, with After before Prior
      // within each set.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxAfterOutlierList";
      Value = PaidBoxAfterOutlierList.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxAfterPlotInfo";
      Value = PaidBoxAfterPlotInfo.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxPriorOutlierList";
      Value = PaidBoxPriorOutlierList.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxPriorPlotInfo";
      Value = PaidBoxPriorPlotInfo.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxAfterOutlierList";
      Value = IncdBoxAfterOutlierList.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxAfterPlotInfo";
      Value = IncdBoxAfterPlotInfo.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxPriorOutlierList";
      Value = IncdBoxPriorOutlierList.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxPriorPlotInfo";
      Value = IncdBoxPriorPlotInfo.N_ToMatrixString();
      KVPInfo.AddOrUpdate(Key, @Value);

      // Incurred scalars are written before the paid ones, matching the property order and the
      // Serialize order.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAicPrior";
      Value = IncdAicPrior.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBicPrior";
      Value = IncdBicPrior.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAicAfter";
      Value = IncdAicAfter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBicAfter";
      Value = IncdBicAfter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorMu";
      Value = IncdPriorMu.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorSigma";
      Value = IncdPriorSigma.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterMu";
      Value = IncdAfterMu.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterSigma";
      Value = IncdAfterSigma.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorRSS";
      Value = IncdPriorRSS.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterRSS";
      Value = IncdAfterRSS.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdScaleParameter";
      Value = IncdScaleParameter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAicPrior";
      Value = PaidAicPrior.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBicPrior";
      Value = PaidBicPrior.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAicAfter";
      Value = PaidAicAfter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBicAfter";
      Value = PaidBicAfter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorMu";
      Value = PaidPriorMu.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorSigma";
      Value = PaidPriorSigma.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterMu";
      Value = PaidAfterMu.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterSigma";
      Value = PaidAfterSigma.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorRSS";
      Value = PaidPriorRSS.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterRSS";
      Value = PaidAfterRSS.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidScaleParameter";
      Value = PaidScaleParameter.N_ToScalarString();
      KVPInfo.AddOrUpdate(Key, @Value);

      // The entries above are already in KVPInfo whether the base returns true or false.
      return base.AddToMatlabInput(KVPInfo, SegmentIndex);
    }

    /// <summary>
    /// Reads results back for one segment, using the same prefix and suffix for each key as
    /// AddToMatlabInput. A missing key leaves that field untouched, so a partial result set updates
    /// only what it contains. For example, a dictionary holding only the prefixed PaidAicPrior
    /// changes _paid.AicPrior and leaves every other field, NaN defaults included, as it was.
    /// </summary>
    public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, Int32 SegmentIndex = ModelExtensions.NoneIndex)
    {
      string Key = null;
      string @Value = null;

      // Values are assigned straight to the data-set members rather than through the forwarding
      // properties. The effect is the same, because those properties only forward.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineEnd1";
      // ContainsKey guards each indexer access, since Dictionary's indexer throws
      // KeyNotFoundException for an absent key. A null KVPInfo throws NullReferenceException on
      // this first call.
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        // The parsed array replaces the previous one outright, so its length comes from the
        // incoming string, not from the two-element default.
        _paid.NormDataAfterLineEnd1 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineEnd2";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataAfterLineEnd2 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineX";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataAfterLineX = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterLineY";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataAfterLineY = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterN";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        // Counts are parsed with N_ToInt and the fit scalars with N_ToDouble, matching the int and
        // double types of the target members.
        _paid.NormDataAfterN = Value.N_ToInt();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterPValue";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataAfterPValue = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataAfterRSqr";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataAfterRSqr = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineEnd1";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorLineEnd1 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineEnd2";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorLineEnd2 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineX";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorLineX = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorLineY";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorLineY = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorN";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorN = Value.N_ToInt();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorPValue";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorPValue = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidNormDataPriorRSqr";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.NormDataPriorRSqr = Value.N_ToDouble();
      }

      // Incurred normality values are read in the same order, and with the same parsers, as the
      // paid ones above.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineEnd1";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterLineEnd1 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineEnd2";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterLineEnd2 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineX";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterLineX = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterLineY";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterLineY = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterN";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterN = Value.N_ToInt();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterPValue";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterPValue = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataAfterRSqr";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataAfterRSqr = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineEnd1";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorLineEnd1 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineEnd2";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorLineEnd2 = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineX";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorLineX = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorLineY";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorLineY = Value.N_FromColVectorString<double>();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorN";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorN = Value.N_ToInt();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorPValue";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorPValue = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdNormDataPriorRSqr";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.NormDataPriorRSqr = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxAfterOutlierList";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        // The parsed matrix replaces the previous one, so its dimensions are whatever the incoming
        // string describes rather than those of the default.
        _paid.BoxAfterOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxAfterPlotInfo";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.BoxAfterPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxPriorOutlierList";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.BoxPriorOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBoxPriorPlotInfo";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.BoxPriorPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxAfterOutlierList";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BoxAfterOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxAfterPlotInfo";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BoxAfterPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxPriorOutlierList";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BoxPriorOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBoxPriorPlotInfo";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BoxPriorPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(Value);
      }

      // Scalar fit values are read incurred first, then paid. Each is parsed with N_ToDouble and
      // stored only when its key is present.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAicPrior";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.AicPrior = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBicPrior";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BicPrior = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAicAfter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.AicAfter = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdBicAfter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.BicAfter = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorMu";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.PriorMu = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorSigma";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.PriorSigma = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterMu";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.AfterMu = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterSigma";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.AfterSigma = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdPriorRSS";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.PriorRSS = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdAfterRSS";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.AfterRSS = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdScaleParameter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _incurred.ScaleParameter = Value.N_ToDouble();
      }

      // Paid scalars complete the load. An absent key here, as anywhere above, keeps whatever
      // value the field held before the call.
      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAicPrior";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.AicPrior = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBicPrior";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.BicPrior = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAicAfter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.AicAfter = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidBicAfter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.BicAfter = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorMu";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.PriorMu = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorSigma";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.PriorSigma = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterMu";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.AfterMu = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterSigma";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.AfterSigma = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidPriorRSS";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.PriorRSS = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidAfterRSS";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.AfterRSS = Value.N_ToDouble();
      }

      Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidScaleParameter";
      if (KVPInfo.ContainsKey(Key))
      {
        Value = KVPInfo[Key];
        _paid.ScaleParameter = Value.N_ToDouble();
      }

      // The base results are loaded after this table's values, and the base's return value becomes
      // this method's result.
      return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
    }
    /// <summary>
    /// Clears every value this table received from the service. This class resets all its fields
    /// whatever includeAssumptions says and only passes the flag on to the base.
    /// </summary>
    public override void RemoveServiceProvidedData(bool includeAssumptions)
    {
      // SetToDefaultValues also calls base.SetToDefaultValues, so the base defaults are in place
      // before the base removal logic runs on the next line.
      SetToDefaultValues();
      base.RemoveServiceProvidedData(includeAssumptions);
    }
    /// <summary>
    /// Registers every forwarding property with the serializer, each call passing an expression
    /// that names one property. A new result field needs a forwarding property, an entry here and
    /// keys in both exchange methods to survive a save and reload.
    /// </summary>
    public override void Serialize(Serializer serializer, bool isLoading)
    {
      // The paid normality block comes first, then the incurred one, matching the exchange-key
      // order.
      serializer.Serialize(() => PaidNormDataAfterLineEnd1);
      serializer.Serialize(() => PaidNormDataAfterLineEnd2);
      serializer.Serialize(() => PaidNormDataAfterLineX);
      serializer.Serialize(() => PaidNormDataAfterLineY);
      serializer.Serialize(() => PaidNormDataAfterN);
      serializer.Serialize(() => PaidNormDataAfterPValue);
      serializer.Serialize(() => PaidNormDataAfterRSqr);
      serializer.Serialize(() => PaidNormDataPriorLineEnd1);
      serializer.Serialize(() => PaidNormDataPriorLineEnd2);
      serializer.Serialize(() => PaidNormDataPriorLineX);
      serializer.Serialize(() => PaidNormDataPriorLineY);
      serializer.Serialize(() => PaidNormDataPriorN);
      serializer.Serialize(() => PaidNormDataPriorPValue);
      serializer.Serialize(() => PaidNormDataPriorRSqr);
      // Incurred normality block, in the same order as the paid block above.
      serializer.Serialize(() => IncdNormDataAfterLineEnd1);
      serializer.Serialize(() => IncdNormDataAfterLineEnd2);
      serializer.Serialize(() => IncdNormDataAfterLineX);
      serializer.Serialize(() => IncdNormDataAfterLineY);
      serializer.Serialize(() => IncdNormDataAfterN);
      serializer.Serialize(() => IncdNormDataAfterPValue);
      serializer.Serialize(() => IncdNormDataAfterRSqr);
      serializer.Serialize(() => IncdNormDataPriorLineEnd1);
      serializer.Serialize(() => IncdNormDataPriorLineEnd2);
      serializer.Serialize(() => IncdNormDataPriorLineX);
      serializer.Serialize(() => IncdNormDataPriorLineY);
      serializer.Serialize(() => IncdNormDataPriorN);
      serializer.Serialize(() => IncdNormDataPriorPValue);
      serializer.Serialize(() => IncdNormDataPriorRSqr);
      // Box-plot matrices are passed as whole double[,] properties, paid before incurred.
      serializer.Serialize(() => PaidBoxAfterOutlierList);
      serializer.Serialize(() => PaidBoxAfterPlotInfo);
      serializer.Serialize(() => PaidBoxPriorOutlierList);
      serializer.Serialize(() => PaidBoxPriorPlotInfo);
      serializer.Serialize(() => IncdBoxAfterOutlierList);
      serializer.Serialize(() => IncdBoxAfterPlotInfo);
      serializer.Serialize(() => IncdBoxPriorOutlierList);
      serializer.Serialize(() => IncdBoxPriorPlotInfo);
      // Incurred fit scalars come before the paid ones, the same order as in AddToMatlabInput and
      // LoadFromMatlabResults.
      serializer.Serialize(() => IncdAicPrior);
      serializer.Serialize(() => IncdBicPrior);
      serializer.Serialize(() => IncdAicAfter);
      serializer.Serialize(() => IncdBicAfter);
      serializer.Serialize(() => IncdPriorMu);
      serializer.Serialize(() => IncdPriorSigma);
      serializer.Serialize(() => IncdAfterMu);
      serializer.Serialize(() => IncdAfterSigma);
      serializer.Serialize(() => IncdPriorRSS);
      serializer.Serialize(() => IncdAfterRSS);
      serializer.Serialize(() => IncdScaleParameter);
      serializer.Serialize(() => PaidAicPrior);
      serializer.Serialize(() => PaidBicPrior);
      serializer.Serialize(() => PaidAicAfter);
      serializer.Serialize(() => PaidBicAfter);
      serializer.Serialize(() => PaidPriorMu);
      serializer.Serialize(() => PaidPriorSigma);
      serializer.Serialize(() => PaidAfterMu);
      serializer.Serialize(() => PaidAfterSigma);
      serializer.Serialize(() => PaidPriorRSS);
      serializer.Serialize(() => PaidAfterRSS);
      // Last entry. The list covers the same 58 properties, in the same order, that the two
      // exchange methods write and read.
      serializer.Serialize(() => PaidScaleParameter);
    }

    /// <summary>
    /// Results for one loss set. The class derives from TableWrapper&lt;Normality&gt; with the
    /// owning table and a title, and implements the read-only IClassificationDataSet view that the
    /// owner exposes through Paid and Incd.
    /// </summary>
    public class ClassificationDataSet : TableWrapper<Normality>, IClassificationDataSet
    {
      /// <summary>
      /// Plain auto-properties with no notification code of their own. In this document they are
      /// written through the owner's forwarding setters and by LoadFromMatlabResults.
      /// </summary>
      public double[] NormDataAfterLineEnd1 { get; set; }
      public double[] NormDataAfterLineEnd2 { get; set; }
      public double[] NormDataAfterLineX { get; set; }
      public double[] NormDataAfterLineY { get; set; }
      /// <summary>
      /// The two counts are the only int members. Every other scalar is a double that resets to
      /// NaN.
      /// </summary>
      public int NormDataAfterN { get; set; }
      public double NormDataAfterPValue { get; set; }
      public double NormDataAfterRSqr { get; set; }
      public double[] NormDataPriorLineEnd1 { get; set; }
      public double[] NormDataPriorLineEnd2 { get; set; }
      public double[] NormDataPriorLineX { get; set; }
      public double[] NormDataPriorLineY { get; set; }
      public int NormDataPriorN { get; set; }
      public double NormDataPriorPValue { get; set; }
      public double NormDataPriorRSqr { get; set; }
      /// <summary>
      /// The OutlierList and PlotInfo matrices are rectangular double[,] values, kept separately
      /// for After and Prior.
      /// </summary>
      public double[,] BoxAfterOutlierList { get; set; }
      public double[,] BoxAfterPlotInfo { get; set; }
      public double[,] BoxPriorOutlierList { get; set; }
      public double[,] BoxPriorPlotInfo { get; set; }
      public double AicPrior { get; set; }
      public double BicPrior { get; set; }
      public double AicAfter { get; set; }
      public double BicAfter { get; set; }
      public double PriorMu { get; set; }
      public double PriorSigma { get; set; }
      public double AfterMu { get; set; }
      public double AfterSigma { get; set; }
      public double PriorRSS { get; set; }
      public double AfterRSS { get; set; }
      public double ScaleParameter { get; set; }

      /// <summary>
      /// Resets inside its own constructor, so a data set is fully populated even before the owner
      /// calls SetToDefaultValues.
      /// </summary>
      public ClassificationDataSet(Normality owner, string title) : base(owner, title)
      {
        ResetValues();
      }

      /// <summary>
      /// Restores every member to its unset default: NaN for the double scalars, 0 for the two
      /// counts, two-NaN arrays for the line ends, and helper-built defaults for the remaining
      /// vectors and matrices. It assigns fresh values rather than changing the existing ones.
      /// </summary>
      public void ResetValues()
      {
        // Both line ends default to two NaN values, so code that treats NaN as "unset" sees
        // neither end as set.
        NormDataAfterLineEnd1 = new [] { double.NaN, double.NaN };
        NormDataAfterLineEnd2 = new [] { double.NaN, double.NaN };
        // The X and Y vectors come from VectorSetToDefaultValues, called with NaN and 0. Unlike
        // the line ends, their contents are decided by that helper.
        NormDataAfterLineX = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 0);
        NormDataAfterLineY = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 0);
        // Counts cannot hold NaN, so 0 is their reset value. For example, a reset set reports
        // NormDataAfterN as 0 while its p-value is NaN.
        NormDataAfterN = 0;
        NormDataAfterPValue = double.NaN;
        NormDataAfterRSqr = double.NaN;
        NormDataPriorLineEnd1 = new [] { double.NaN, double.NaN };
        NormDataPriorLineEnd2 = new [] { double.NaN, double.NaN };
        NormDataPriorLineX = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 0);
        NormDataPriorLineY = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 0);
        NormDataPriorN = 0;
        NormDataPriorPValue = double.NaN;
        NormDataPriorRSqr = double.NaN;
        // Outlier matrices are built by MatrixSetToDefaultFromArray from a four-value template
        // with the arguments 0 and 4. The plot-info matrices are built from a two-value template
        // with 17 and 2. In each call the template length equals the last argument.
        BoxAfterOutlierList = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN, 0d, double.NaN }, 0, 4);
        BoxAfterPlotInfo = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN }, 17, 2);
        BoxPriorOutlierList = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN, 0d, double.NaN }, 0, 4);
        BoxPriorPlotInfo = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN }, 17, 2);
        // Fit values reset to NaN, so a set that has never received results can be told apart from
        // one whose result is 0.
        AicPrior = double.NaN;
        BicPrior = double.NaN;
        AicAfter = double.NaN;
        BicAfter = double.NaN;
        PriorMu = double.NaN;
        PriorSigma = double.NaN;
        AfterMu = double.NaN;
        AfterSigma = double.NaN;
        PriorRSS = double.NaN;
        AfterRSS = double.NaN;
        ScaleParameter = double.NaN;
      }

      /// <summary>
      /// A settable string kept apart from the title passed to the base constructor.
      /// </summary>
      public string CompositeTitle { get; set; }
    }

    /// <summary>
    /// Read-only contract for one data set: the same members as ClassificationDataSet with getters
    /// only, plus change notification through INotifyPropertyChanged.
    /// </summary>
    public interface IClassificationDataSet : INotifyPropertyChanged
    {
      /// <summary>
      /// Member names and types here must match those of ClassificationDataSet, so that its public
      /// auto-properties satisfy the interface implicitly.
      /// </summary>
      double[] NormDataAfterLineEnd1 { get; }
      double[] NormDataAfterLineEnd2 { get; }
      double[] NormDataAfterLineX { get; }
      double[] NormDataAfterLineY { get; }
      int NormDataAfterN { get; }
      double NormDataAfterPValue { get; }
      double NormDataAfterRSqr { get; }
      double[] NormDataPriorLineEnd1 { get; }
      double[] NormDataPriorLineEnd2 { get; }
      double[] NormDataPriorLineX { get; }
      double[] NormDataPriorLineY { get; }
      int NormDataPriorN { get; }
      double NormDataPriorPValue { get; }
      double NormDataPriorRSqr { get; }
      double[,] BoxAfterOutlierList { get; }
      double[,] BoxAfterPlotInfo { get; }
      double[,] BoxPriorOutlierList { get; }
      double[,] BoxPriorPlotInfo { get; }
      double AicPrior { get; }
      double BicPrior { get; }
      double AicAfter { get; }
      double BicAfter { get; }
      double PriorMu { get; }
      double PriorSigma { get; }
      double AfterMu { get; }
      double AfterSigma { get; }
      double PriorRSS { get; }
      double AfterRSS { get; }
      double ScaleParameter { get; }
    }
  }
}
