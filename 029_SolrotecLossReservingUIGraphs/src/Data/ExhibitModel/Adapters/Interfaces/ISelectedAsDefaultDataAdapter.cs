using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces
{
    /// <summary>
    /// <see cref="IExhibitDataModelAdapter"/> для строки "Selected As" Exhibit-таблицы
    /// </summary>
    public interface ISelectedAsDefaultDataAdapter : IExhibitDataModelAdapter
    {
        /// <summary>
        /// true следует отображать selection-имя, false - соответствующий столбец в данных "Input"
        /// </summary>
        bool UseSelectedAsName { get; set; }
    }
}
