/*
 * Presents standardized residuals from the Hayne MLE models, and from Mack diagnostics, as a
 * triangle with a colour for each cell, extending StandardPearsonResidualsTriangle. ColorMap
 * builds the per-cell colours from DataPart on first read and caches them in heatMap.
 * OnPropertyChanged drops that cache when DataPart is reported changed, so the next read rebuilds
 * it. Building first gathers the finite values through EnumerateTable to set up a ColorMap. It
 * then picks an entry of the shared static gradient for each cell, leaving NaN cells transparent.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HayneResidualTable : StandardPearsonResidualsTriangle
    {
        private Color[,] heatMap;

        protected override string InternalTitle
        {
            get
            {
                // Severity and Frequency titles name the sub-model and analysis, while Mack titles
                // name the data source instead.
                switch (TableTypeEx)
                {
                    case TableExtension.eMethodTableTypesEx.Severity:
                    case TableExtension.eMethodTableTypesEx.Frequency:
                        return $"{GetModelName()} Standardized Residuals – {GetSubModelName()}, {GetAnalysis()}";
                    case TableExtension.eMethodTableTypesEx.Mack:
                        return $"{GetModelName()} Standardized Residuals – {GetSourceName()}";
                }

                // Any other TableTypeEx gives an empty title.
                return string.Empty;
            }
        }

        public HayneResidualTable()
        {
        } // HayneResidualTable()

        public HayneResidualTable(Segment segment, Action<Table> action)
            : base(segment, action)
        {
            // TableType is tested after the base constructor has run, and only Mack_Diagnostics
            // tables switch on the base flag _usesAgetoAgeLabels.
            if (TableType == TableExtension.eMethodTableTypes.Mack_Diagnostics)
            {
                _usesAgetoAgeLabels = true;
            }
        } // HayneResidualTable()

        /// <summary>
        /// Same pairing as the other Hayne tables: eight Hayne combinations plus Mack_Diagnostics
        /// with Mack. Every other pair yields Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                eDataObjectType ExportTable = eDataObjectType.Not_Set;

                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Severity_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Frequency_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Severity_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Frequency_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Severity_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Frequency_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Severity_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Frequency_Residuals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.Mack_Diagnostics && TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                {
                    ExportTable = eDataObjectType.Mack_Diagnostics_Residual_Table;
                }

                return ExportTable;
            }
        } // ExportID


        /// <summary>
        /// Lazy cache that is built once per DataPart and reused until OnPropertyChanged clears
        /// heatMap. A null DataPart builds null, which leaves the cache empty, so each later read
        /// tries again.
        /// </summary>
        public Color[,] ColorMap => heatMap ?? (heatMap = BuildHeatMap(DataPart));


        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // The base handler runs first. Colours are refreshed only after a notification named
            // exactly DataPart passes through here.
            if ("DataPart".Equals(propertyName))
            {
                heatMap = null;
            }
        } // OnPropertyChanged()


        private Color[,] BuildHeatMap(double[,] data)
        {
            Color[,] result = null;

            if (data != null)
            {
                // The ColorMap is set up from finite cells only, so NaN and infinite entries are
                // never part of the values it receives.
                var colorMap = new ColorMap(EnumerateTable(data));
                result = new Color[data.GetLength(0), data.GetLength(1)];

                for (var i = 0; i < data.GetLength(0); i++)
                {
                    for (var j = 0; j < data.GetLength(1); j++)
                    {
                        var datum = data[i, j];
                        // Adding 127 shifts the index from GetIndexInRange, so a returned -127
                        // selects gradient[0] and 127 selects gradient[254]. NaN cells skip the
                        // lookup and become Colors.Transparent.
                        result[i, j] = double.IsNaN(datum) ? Colors.Transparent : gradient[colorMap.GetIndexInRange(datum, 127) + 127];
                    }
                }
            }

            return result;
        } // BuildHeatMap()


        /// <summary>
        /// Yields values lazily in row-major order, skipping NaN and both infinities. For {{1,
        /// NaN}, {∞, -2}} it yields 1, then -2.
        /// </summary>
        private IEnumerable<double> EnumerateTable(double[,] data)
        {
            for (var i = 0; i < data.GetLength(0); i++)
            {
                for (var j = 0; j < data.GetLength(1); j++)
                {
                    var x = data[i, j];

                    if (!double.IsNaN(x) && !double.IsInfinity(x))
                    {
                        yield return x;
                    }
                }
            }

        } // EnumerateTable()


        /// <summary>
        /// Built once for the class from three colour stops with 255 steps and shared by every
        /// instance. BuildHeatMap reads it at the offset index.
        /// </summary>
        private static Color[] gradient = GradientBuilder.Build(Color.FromRgb(0x33, 0xff, 0x00), Color.FromRgb(0xff, 0xff, 0x00), Color.FromRgb(0xff, 0x00, 0x00), 255).ToArray();
    } // class HayneResidualTable
} // namespace
