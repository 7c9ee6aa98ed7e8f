// ReSharper disable InconsistentNaming

namespace Solrotec.LossReserving.UI.Graphs.Data
{
    /// <summary>
    /// How a series is drawn.
    /// </summary>
    public enum ChartType
    {
        Line,
        Column,
        Stacked,
        BoxWhisker,
        Scatter
    }

    /// <summary>
    /// Перечисление типов источников содержимого для графиков и точек графиков
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>
        /// Данные из Input таблиц
        /// </summary>
        Data,

        /// <summary>
        /// Данные из таблиц, которые отображают результат работы методов
        /// </summary>
        Methods,

        /// <summary>
        /// Данные отображаемые в таблицах DataGrid, из которых задаются Selected параметры и которые используются для расчетов различных промежуточных результатов 
        /// </summary>
        Exhibits,

        /// <summary>
        /// Данные отображаемые на Box Whisker графике
        /// </summary>
        BoxWhiskers
    }

    /// <summary>
    /// ExcludeNaNs asks for labels to be rebuilt without points whose value is NaN.
    /// </summary>
    public enum LabelsUpdatesArg
    {
        Default,

        ExcludeNaNs
    }
}
