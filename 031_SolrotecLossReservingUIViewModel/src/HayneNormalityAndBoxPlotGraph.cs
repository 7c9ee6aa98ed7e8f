/*
 * Holds the results of a normality check and a box-whisker plot for one Hayne MLE sub-model or for
 * the Mack bootstrap, and exposes them through Normality.IClassificationDataSet so that one
 * charting path can read them. The public arrays and scalars carry the values. Serialize passes
 * them to the serializer, and RemoveServiceProvidedData resets the arrays to zero-filled buffers
 * of fixed sizes. The constructor that takes a segment calls that reset. Each "Prior" and "After"
 * interface member reads the same single set of values, and the RSS and scale members always
 * report NaN.
 */
#region

using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using static Solrotec.LossReserving.UI.ViewModel.TableExtension;

#endregion

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class HayneNormalityAndBoxPlotGraph : Table , Normality.IClassificationDataSet
	{
		protected override string InternalTitle
		{
			get
			{
				// The Mack check comes first, so a Mack table gets the fixed paid-loss title
				// whatever its TableType is.
				if (TableTypeEx == eMethodTableTypesEx.Mack)
				{
					 return "Mack Bootstrap Normality & Box-Whisker Plots – Paid Loss";
				}

				// All other tables build the title from the sub-model name and the analysis given
				// by the base class helpers.
				return string.Format("Hayne MLE Normality & Box-Whisker Plots – {0}, {1}"
					, GetSubModelName(),
				   GetAnalysis());
			}
		}

		/// <summary>
		/// Unlike the segment constructor, this one does not call RemoveServiceProvidedData.
		/// </summary>
		public HayneNormalityAndBoxPlotGraph()
		{
		}


		public HayneNormalityAndBoxPlotGraph(Segment segment, Action<Table> action) : base(segment, action)
		{
			// This runs after the base constructor, so the fixed-size buffers are in place once
			// construction ends; true also asks the base to clear assumptions.
			RemoveServiceProvidedData(true);
		}

		protected override eDataObjectType _ExportID
		{
			get
			{
				// The id is chosen first by Hayne variant (TableType) and then by severity or
				// frequency (TableTypeEx). Any other combination, including a Mack table, stays
				// Not_Set. For example, HayneMLE_CC with Frequency gives
				// Hayne_CC_Frequency_NormalityGraph.
				var type = eDataObjectType.Not_Set;

				if (TableType == eMethodTableTypes.HayneMLE_BQ)
				{
					if (TableTypeEx == eMethodTableTypesEx.Severity)
					{
						type = eDataObjectType.Hayne_BQ_Severity_NormalityGraph;
					}
					else if (TableTypeEx == eMethodTableTypesEx.Frequency)
					{
						type = eDataObjectType.Hayne_BQ_Frequency_NormalityGraph;
					}
				}
				else if (TableType == eMethodTableTypes.HayneMLE_CC)
				{
					if (TableTypeEx == eMethodTableTypesEx.Severity)
					{
						type = eDataObjectType.Hayne_CC_Severity_NormalityGraph;
					}
					else if (TableTypeEx == eMethodTableTypesEx.Frequency)
					{
						type = eDataObjectType.Hayne_CC_Frequency_NormalityGraph;
					}
				}
				else if (TableType == eMethodTableTypes.HayneMLE_CL)
				{
					if (TableTypeEx == eMethodTableTypesEx.Severity)
					{
						type = eDataObjectType.Hayne_CL_Severity_NormalityGraph;
					}
					else if (TableTypeEx == eMethodTableTypesEx.Frequency)
					{
						type = eDataObjectType.Hayne_CL_Frequency_NormalityGraph;
					}
				}
				else if (TableType == eMethodTableTypes.HayneMLE_HC)
				{
					if (TableTypeEx == eMethodTableTypesEx.Severity)
					{
						type = eDataObjectType.Hayne_HC_Severity_NormalityGraph;
					}
					else if (TableTypeEx == eMethodTableTypesEx.Frequency)
					{
						type = eDataObjectType.Hayne_HC_Frequency_NormalityGraph;
					}
				}

				return type;
			}
		}

		/// <summary>
		/// isLoading is not read here, so the same list of properties is passed both when loading
		/// and when saving.
		/// </summary>
		public override void Serialize(Serializer serializer, bool isLoading)
		{

			serializer.Serialize(() => Line1);
			serializer.Serialize(() => Line2);
			serializer.Serialize(() => LineX);
			serializer.Serialize(() => LineY);
			// N is kept as a double, and the interface members cast it to int.
			serializer.Serialize(() => N);
			serializer.Serialize(() => PValue);
			serializer.Serialize(() => RSqr);
			serializer.Serialize(() => PlotInfo);
			serializer.Serialize(() => OutlierList);
			serializer.Serialize(() => Aic);
			serializer.Serialize(() => Bic);
			serializer.Serialize(() => Mu);
			serializer.Serialize(() => Sigma);
		}

		public override void RemoveServiceProvidedData(bool includeAssumptions)
		{
			// The line ends are two-point arrays, the scatter lines hold 55 points, PlotInfo is 17
			// by 2 and OutlierList is 55 rows by 4. The scalars N, PValue, RSqr, Aic, Bic, Mu and
			// Sigma are not reset here.
			Line1 = ArrayDefault.Generate(2, 0.0);

			Line2 = ArrayDefault.Generate(2, 0.0);

			LineX = ArrayDefault.Generate(55, 0.0);

			LineY = ArrayDefault.Generate(55, 0.0);

			PlotInfo = ArrayDefault.Generate2D(17, 2, 0.0);

			OutlierList = ArrayDefault.Generate2D(55, 4, 0.0);

			// Runs after the local arrays are replaced, so the base reset follows them.
			base.RemoveServiceProvidedData(includeAssumptions);
		}

		public double[] Line1 { get; set; }
		public double[] Line2 { get; set; }
		public double[] LineX { get; set; }
		public double[] LineY { get; set; }
		public double N { get; set; }
		public double PValue { get; set; }
		public double RSqr { get; set; }
		public double[,] PlotInfo { get; set; }
		public double[,] OutlierList { get; set; }
		public double Aic { get; set; }
		public double Bic { get; set; }
		public double Mu { get; set; }
		public double Sigma { get; set; }

		double[] Normality.IClassificationDataSet.NormDataAfterLineEnd1
		{
			get { return Line1; }
		}

		double[] Normality.IClassificationDataSet.NormDataAfterLineEnd2
		{
			get { return Line2; }
		}

		double[] Normality.IClassificationDataSet.NormDataAfterLineX
		{
			get { return LineX; }
		}

		double[] Normality.IClassificationDataSet.NormDataAfterLineY
		{
			get { return LineY; }
		}

		/// <summary>
		/// The cast truncates toward zero, so a stored 54.9 is reported as 54.
		/// </summary>
		int Normality.IClassificationDataSet.NormDataAfterN
		{
			get { return (int) N; }
		}

		double Normality.IClassificationDataSet.NormDataAfterPValue
		{
			get { return PValue; }
		}

		double Normality.IClassificationDataSet.NormDataAfterRSqr
		{
			get { return RSqr; }
		}

		/// <summary>
		/// The Prior members return the same arrays and values as the After members, so both views
		/// show one data set.
		/// </summary>
		double[] Normality.IClassificationDataSet.NormDataPriorLineEnd1
		{
			get { return Line1; }
		}

		double[] Normality.IClassificationDataSet.NormDataPriorLineEnd2
		{
			get { return Line2; }
		}

		double[] Normality.IClassificationDataSet.NormDataPriorLineX
		{
			get { return LineX; }
		}

		double[] Normality.IClassificationDataSet.NormDataPriorLineY
		{
			get { return LineY; }
		}

		int Normality.IClassificationDataSet.NormDataPriorN
		{
			get { return (int) N; }
		}

		double Normality.IClassificationDataSet.NormDataPriorPValue
		{
			get { return PValue; }
		}

		double Normality.IClassificationDataSet.NormDataPriorRSqr
		{
			get { return RSqr; }
		}

		/// <summary>
		/// Both box views share the same OutlierList and PlotInfo arrays.
		/// </summary>
		double[,] Normality.IClassificationDataSet.BoxAfterOutlierList
		{
			get { return OutlierList; }
		}

		double[,] Normality.IClassificationDataSet.BoxAfterPlotInfo
		{
			get { return PlotInfo; }
		}

		double[,] Normality.IClassificationDataSet.BoxPriorOutlierList
		{
			get { return OutlierList; }
		}

		double[,] Normality.IClassificationDataSet.BoxPriorPlotInfo
		{
			get { return PlotInfo; }
		}

		double Normality.IClassificationDataSet.AicPrior
		{
			get { return Aic; }
		}

		double Normality.IClassificationDataSet.BicPrior
		{
			get { return Bic; }
		}

		double Normality.IClassificationDataSet.AicAfter
		{
			get { return Aic; }
		}

		double Normality.IClassificationDataSet.BicAfter
		{
			get { return Bic; }
		}

		double Normality.IClassificationDataSet.PriorMu
		{
			get { return Mu; }
		}

		double Normality.IClassificationDataSet.PriorSigma
		{
			get { return Sigma; }
		}

		double Normality.IClassificationDataSet.AfterMu
		{
			get { return Mu; }
		}

		double Normality.IClassificationDataSet.AfterSigma
		{
			get { return Sigma; }
		}

		/// <summary>
		/// The class keeps no RSS or scale values, so these members report NaN.
		/// </summary>
		double Normality.IClassificationDataSet.PriorRSS
		{
			get { return double.NaN; }
		}

		double Normality.IClassificationDataSet.AfterRSS
		{
			get { return double.NaN; }
		}

		double Normality.IClassificationDataSet.ScaleParameter
		{
			get { return double.NaN;}
		}
	}
}
