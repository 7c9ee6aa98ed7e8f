/*
 * Turns a view model that holds graph data into one object of chart-ready arrays and scalars.
 * GetInstance tests the source against a list of data-set interfaces and types in a fixed order
 * and calls the matching private constructor. Each constructor fills only the properties its
 * source supplies and leaves the rest null. Matrices are read by property path, then transposed
 * and passed through NanToZero. Distribution series join the x values with one or more y columns,
 * and the Hayne overload reads the same histogram fields under a path prefix supplied by the
 * caller.
 */
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GraphDataObject : ViewModel
    {
        // Residual Plots
        public PropertyObjectArray GlmResPlots1 { get; protected set; }

        public PropertyObjectArray HeteroRelativities { get; protected set; }

        public PropertyObjectArray MeanResidPriorToHeteroDevl { get; protected set; }

        public PropertyObjectArray MeanResidPriorToHeteroExpo { get; protected set; }

        public PropertyObjectArray MeanResidPriorToHeteroCalr { get; protected set; }

        public PropertyObjectArray MeanResidAfterHeteroDevl { get; protected set; }

        public PropertyObjectArray MeanResidAfterHeteroExpo { get; protected set; }

        public PropertyObjectArray MeanResidAfterHeteroCalr { get; protected set; }

        // Normality And BoxPlot
        public PropertyObjectArray BoxPriorPlotInfo { get; protected set; }

        public PropertyObjectArray BoxAfterPlotInfo { get; protected set; }

        public PropertyObject AicPrior { get; protected set; }

        public PropertyObject BicPrior { get; protected set; }

        public PropertyObject AicAfter { get; protected set; }

        public PropertyObject BicAfter { get; protected set; }

        public PropertyObject PriorMu { get; protected set; }

        public PropertyObject PriorSigma { get; protected set; }

        public PropertyObject AfterMu { get; protected set; }

        public PropertyObject AfterSigma { get; protected set; }

        public PropertyObject PriorRSS { get; protected set; }

        public PropertyObject AfterRSS { get; protected set; }

        public PropertyObject ScaleParameter { get; protected set; }

        public PropertyObjectArray BoxPriorOutlierList { get; protected set; }

        public PropertyObjectArray BoxAfterOutlierList { get; protected set; }

        /// <summary>
        /// Copied only from residual and GLM residual sources. It stays false for every other
        /// source.
        /// </summary>
        public bool UsesAgeToAgeDevelopment { get; protected set; }

        public PropertyObjectArray HistX { get; protected set; }

        public PropertyObjectArray HistFreq { get; protected set; }

        public PropertyObjectArray KernDensity { get; protected set; }

        public PropertyObjectArray Distribution { get; protected set; }

        /// <summary>
        /// Filled only from a summary distribution graph, using its summary histogram.
        /// </summary>
        public PropertyObjectArray Distribution_BestEstimate { get; protected set; }


        public PropertyObjectArray Distribution_PaidCL { get; protected set; }
        public PropertyObjectArray Distribution_PaidBF { get; protected set; }
        public PropertyObjectArray Distribution_PaidCC { get; protected set; }

        public PropertyObjectArray Distribution_IncdCL { get; protected set; }
        public PropertyObjectArray Distribution_IncdBF { get; protected set; }
        public PropertyObjectArray Distribution_IncdCC { get; protected set; }

        
        // Hetero Adj
        public HeteroAdjGroupsTable HeteroAdjTable { get; set; }

        /// <summary>
        /// propertyName is a property path on vm, and it may be dotted, as in the Hayne
        /// constructor. The value is wrapped as a PropertyObjectArray, then transposed and passed
        /// through NanToZero. Callers therefore get the transposed layout, not the source's layout.
        /// </summary>
        private PropertyObjectArray GetMatrix(object vm, string propertyName)
        {
            return PropertyObjectArray.GetInstance(PropertyObject.GetInstance(vm, propertyName))
                                      .Transpose()
                                      .NanToZero();
        }

        /// <summary>
        /// Unlike GetMatrix, this applies no transpose and no NaN handling. The value is wrapped
        /// exactly as read.
        /// </summary>
        public PropertyObject GetScalar(object source, string datapath)
        {
            return PropertyObject.GetInstance(source, datapath);
        }

        #region Ctors

        public GraphDataObject()
        {
        }

        /// <summary>
        /// A residual source supplies all six before- and after-hetero mean-residual matrices, the
        /// hetero adjustment table and the age-to-age flag.
        /// </summary>
        private GraphDataObject(IResidualGraphDataSet rawGraphVM)
            : this()
        {
            MeanResidPriorToHeteroDevl = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroDevl");
            MeanResidPriorToHeteroExpo = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroExpo");
            MeanResidPriorToHeteroCalr = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroCalr");
            MeanResidAfterHeteroDevl = GetMatrix(rawGraphVM, "MeanResidAfterHeteroDevl");
            MeanResidAfterHeteroExpo = GetMatrix(rawGraphVM, "MeanResidAfterHeteroExpo");
            MeanResidAfterHeteroCalr = GetMatrix(rawGraphVM, "MeanResidAfterHeteroCalr");
            HeteroAdjTable = rawGraphVM.Hetero;
            UsesAgeToAgeDevelopment = rawGraphVM.UsesAgeToAgeDevelopment;
        }

        /// <summary>
        /// A GLM residual source supplies the same six mean-residual matrices plus ResPlots1,
        /// stored as GlmResPlots1, but no hetero table. GetInstance tests IResidualGraphDataSet
        /// first, so an object that implements both interfaces ends up in the residual constructor
        /// instead.
        /// </summary>
        private GraphDataObject(IGlmResidualGraphDataSet rawGraphVM)
            : this()
        {
            UsesAgeToAgeDevelopment = rawGraphVM.UsesAgeToAgeDevelopment;
            GlmResPlots1 = GetMatrix(rawGraphVM, "ResPlots1");
            MeanResidPriorToHeteroExpo = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroExpo");
            MeanResidAfterHeteroExpo = GetMatrix(rawGraphVM, "MeanResidAfterHeteroExpo");
            MeanResidPriorToHeteroDevl = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroDevl");
            MeanResidAfterHeteroDevl = GetMatrix(rawGraphVM, "MeanResidAfterHeteroDevl");
            MeanResidPriorToHeteroCalr = GetMatrix(rawGraphVM, "MeanResidPriorToHeteroCalr");
            MeanResidAfterHeteroCalr = GetMatrix(rawGraphVM, "MeanResidAfterHeteroCalr");
        }

        private GraphDataObject(ResidualRelativities.IClassificationDataSet rawGraphVM)
            : this()
        {
            var devAge = GetMatrix(rawGraphVM, "DevAge");
            // GetMatrix has already transposed HeteroRelativities, so this second Transpose brings
            // it back to the source's orientation. It is then joined with the DevAge column into
            // one array.
            var hetero = GetMatrix(rawGraphVM, "HeteroRelativities").Transpose();
            HeteroRelativities = PropertyObjectArray.JoinColumnAndMatrix(devAge, hetero);
        }

        private GraphDataObject(Normality.IClassificationDataSet rawGraphVM)
            : this()
        {
            // Box-plot and outlier matrices go through GetMatrix. The AIC, BIC, mu and sigma
            // values are wrapped as scalars, with no transpose.
            BoxPriorPlotInfo = GetMatrix(rawGraphVM, "BoxPriorPlotInfo");
            BoxAfterPlotInfo = GetMatrix(rawGraphVM, "BoxAfterPlotInfo");
            BoxAfterOutlierList = GetMatrix(rawGraphVM, "BoxAfterOutlierList");
            BoxPriorOutlierList = GetMatrix(rawGraphVM, "BoxPriorOutlierList");
            AicPrior = GetScalar(rawGraphVM, "AicPrior");
            AicAfter = GetScalar(rawGraphVM, "AicAfter");
            BicPrior = GetScalar(rawGraphVM, "BicPrior");
            BicAfter = GetScalar(rawGraphVM, "BicAfter");
            PriorMu = GetScalar(rawGraphVM, "PriorMu");
            AfterMu = GetScalar(rawGraphVM, "AfterMu");
            PriorSigma = GetScalar(rawGraphVM, "PriorSigma");
            AfterSigma = GetScalar(rawGraphVM, "AfterSigma");
        }

        /// <summary>
        /// Unlike most constructors here, this one does not chain to this(), whose body is empty
        /// anyway. Distribution joins HistX, HistFreq and KernDensity in that order.
        /// </summary>
        private GraphDataObject(IUnpaidGraphDataSet rawGraphVM)
        {
            HistFreq = GetMatrix(rawGraphVM, "HistFreq");
            HistX = GetMatrix(rawGraphVM, "HistX");
            KernDensity = GetMatrix(rawGraphVM, "KernDensity");
            Distribution = PropertyObjectArray.Join(HistX, HistFreq, KernDensity);
        }
        
        /// <summary>
        /// selector is a path prefix into data. For example, with selector "X" the fields read are
        /// X.HistFreq, X.HistX and X.KernDensity.
        /// </summary>
        private GraphDataObject(HayneMLE data, string selector)
        {
            HistFreq = GetMatrix(data, selector + ".HistFreq");
            HistX = GetMatrix(data, selector + ".HistX");
            KernDensity = GetMatrix(data, selector + ".KernDensity");
            Distribution = PropertyObjectArray.Join(HistX, HistFreq, KernDensity);
        }

        /// <summary>
        /// Each block reuses HistFreq and HistX as scratch, so after construction they hold only
        /// the Summary series. Each Distribution_ property keeps its own join of x values and
        /// frequencies.
        /// </summary>
        private GraphDataObject(SummaryDistributionGraph rawGraphVM)
        {
            // PaidCL
            HistFreq = GetMatrix(rawGraphVM, "Method_PaidCL_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_PaidCL_HistX");
            Distribution_PaidCL = PropertyObjectArray.Join(HistX, HistFreq);

            // PaidBF
            HistFreq = GetMatrix(rawGraphVM, "Method_PaidBF_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_PaidBF_HistX");
            Distribution_PaidBF = PropertyObjectArray.Join(HistX, HistFreq);

            // PaidCC
            HistFreq = GetMatrix(rawGraphVM, "Method_PaidCC_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_PaidCC_HistX");
            Distribution_PaidCC = PropertyObjectArray.Join(HistX, HistFreq);

            // IncdCL
            HistFreq = GetMatrix(rawGraphVM, "Method_IncdCL_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_IncdCL_HistX");
            Distribution_IncdCL = PropertyObjectArray.Join(HistX, HistFreq);

            // IncdBF
            HistFreq = GetMatrix(rawGraphVM, "Method_IncdBF_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_IncdBF_HistX");
            Distribution_IncdBF = PropertyObjectArray.Join(HistX, HistFreq);

            // IncdCC
            HistFreq = GetMatrix(rawGraphVM, "Method_IncdCC_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_IncdCC_HistX");
            Distribution_IncdCC = PropertyObjectArray.Join(HistX, HistFreq);

            // Summary
            HistFreq = GetMatrix(rawGraphVM, "Method_Summary_HistFreq");
            HistX = GetMatrix(rawGraphVM, "Method_Summary_HistX");
            Distribution_BestEstimate = PropertyObjectArray.Join(HistX, HistFreq);
        }

        #endregion

        #region Service methods

        /// <summary>
        /// The first test that passes decides the result. For an object that implements several of
        /// these types, the order therefore picks the constructor. An ISupportGraph is checked only
        /// after the five direct types and builds its own object, and IGlmResidualGraphDataSet is
        /// tested last. Any other source, including null, returns null.
        /// </summary>
        public static GraphDataObject GetInstance(object vm)
        {
            if (vm is IResidualGraphDataSet)
                return new GraphDataObject((IResidualGraphDataSet)vm);
            if (vm is ResidualRelativities.IClassificationDataSet)
                return new GraphDataObject((ResidualRelativities.IClassificationDataSet)vm);
            if (vm is Normality.IClassificationDataSet)
                return new GraphDataObject((Normality.IClassificationDataSet)vm);
            if (vm is IUnpaidGraphDataSet)
                return new GraphDataObject((IUnpaidGraphDataSet)vm);
            if (vm is SummaryDistributionGraph)
                return new GraphDataObject((SummaryDistributionGraph)vm);
            
            if (vm is ISupportGraph)
                return ((ISupportGraph)vm).GetGraphDataObject();

            if (vm is IGlmResidualGraphDataSet)
                return new GraphDataObject((IGlmResidualGraphDataSet)vm);
            
            return null;
        }

        /// <summary>
        /// Hayne data cannot go through the object overload. Callers need this one, with a selector
        /// prefix.
        /// </summary>
        public static GraphDataObject GetInstance(HayneMLE data, string selector)
        {
            return new GraphDataObject(data, selector);
        }

        #endregion
    }
}
