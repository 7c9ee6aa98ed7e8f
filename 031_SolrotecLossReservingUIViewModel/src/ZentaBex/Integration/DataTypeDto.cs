namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// The DataDto.DataType values as the enterprise project loader reads them, named from the
    /// server's side: the numbers the facade writes as TableDataType when it saves the tables.
    /// A method is an output, a report with a footnote an exhibit, an exhibit's selections the
    /// exhibit model and an input triangle an input.
    /// </summary>
    public static class DataTypeDto
    {
        public const int Input = (int)TableDataType.Triangle;
        public const int Scalar = (int)TableDataType.Scalar;
        public const int Output = (int)TableDataType.Method;
        public const int ExhibitModel = (int)TableDataType.Exhibit;
        public const int Report = (int)TableDataType.Report;
        public const int Exhibit = (int)TableDataType.UsualReport;
    }
}
