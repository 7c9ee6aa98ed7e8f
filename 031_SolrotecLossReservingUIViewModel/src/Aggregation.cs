/*
 * Groups the aggregate-level tables in one container. These are the rank and user-selected
 * correlations, the MLE and pairwise correlations in PaidPrior, PaidAfter, IncdPrior and IncdAfter
 * forms, and the unpaid, CDR, loss ratio, incrementals, cash flow, run-off and unpaid graph
 * tables. The constructor gives the base no segment and an empty init action. It then lets
 * TableExtension.GenerateTables create the child tables from the supplied names, marks the table
 * as LOBAggr and builds the unpaid graph wrapper for that type.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// arguably the "biggie" of all containers...
	/// This class is designed to house a Correlation Matrix, and a Reserve Table
	/// </summary>
	public class Aggregation : Table, IUnpaidGraphProvider
	{
		#region Properties
		
		public RankCorrelation LOBAggr_RankCorr { get; set; }
		public UserSelectedCorrelation UserSelectedCorr { get; set; }
		public MLECorrelation MLE_PaidPrior { get; set; }
		public MLECorrelation MLE_PaidAfter { get; set; }
		public MLECorrelation MLE_IncdPrior { get; set; }
		public MLECorrelation MLE_IncdAfter { get; set; }
		public PairWiseCorrelation PairWise_PaidPrior { get; set; }
		public PairWiseCorrelation PairWise_PaidAfter { get; set; }
		public PairWiseCorrelation PairWise_IncdPrior { get; set; }
		public PairWiseCorrelation PairWise_IncdAfter { get; set; }
		public UnpaidTable LOBAggr_UnpaidTable { get; set; }
		public CDRTable LOBAggr_CDRTable { get; set; }
		public LossRatioTable LOBAggr_LossRatioTable { get; set; }
		public IncrementalsTriangle LOBAggr_IncrementalsTriangle { get; set; }
		public CashFlow LOBAggr_CashFlow { get; set; }
		public RunOff LOBAggr_RunOff { get; set; }
		public UnpaidGraph LOBAggrGrph { get; set; }
		public IUnpaidGraphDataSet UnpaidGraph { get; private set; }
	    /// <summary>
	    /// The interface member returns LOBAggrGrph, so assigning that property changes what
	    /// IUnpaidGraphProvider callers see.
	    /// </summary>
	    UnpaidGraph IUnpaidGraphProvider.UnpaidGrph
	    {
	        get
            {
				return LOBAggrGrph;
            }
	    }

		#endregion

		public Aggregation(IEnumerable<string> lobNames) : base(null, t => { })
		{        
            TableExtension.GenerateTables(this, lobNames);
            this.TableType = TableExtension.eMethodTableTypes.LOBAggr;

			// UnpaidGraph is assigned only here, since its setter is private.
			UnpaidGraph = this.GetUnpaidGraphWrapper(TableExtension.eMethodTableTypes.LOBAggr);			
		}

        public string ProviderTitle { get { return "ODP Bootstrap Aggregate Unpaid Distribution"; } }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Aggregation_Container; }
        }
	}
}
