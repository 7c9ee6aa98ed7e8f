using System.ComponentModel;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces
{
    /// <inheritdoc />
    /// <summary>
    /// Развитие логики <see cref="T:Solrotec.LossReserving.UI.Graphs.Data.Interfaces.IDataAdapter" /> для случая использования в качестве основного источкина <see
    /// cref="T:Arius.Model.Interface.IExhibitModel" />
    /// </summary>
    public interface IExhibitDataModelAdapter : ITDataAdapter<IExhibitModel, double>, ISupportsMappedToColumn, ISupportsFirstZero, INotifyPropertyChanged
    {
        /// <summary>
        /// тип строки данных, используется для отображения формы линии и знака отступа в заголовке
        /// </summary>
        ExhibitBlockType? BlockType { get; }

        /// <summary>
        /// если данные "скрыты" то чарт отображает только точки, коридоры и остальное - не отображает 
        /// </summary>
        bool SuppressStatistics { get; set; }

        /// <summary>
        /// нужно ли отображать, как "выбранные" все ячейки строки? или же только не null 
        /// </summary>
        bool AllCellsSelected { get; }
        /// <summary>
        /// The row of the exhibit table that this adapter reads.
        /// </summary>
        int RowIndex { get; }
        bool CanSetDefaults { get; }

        /// <summary>
        /// Tells whether the cell in that column is marked as default.
        /// </summary>
        bool CheckIsDefault(int column);
        /// <summary>
        /// This is only meaningful when CanSetDefaults is true.
        /// </summary>
        void SetIsDefault(int columnIndex, bool isDefault);
    }
}
