
/*
 * An input table contract that also carries a factor series and the integer settings Base and
 * CutOff.
 */
namespace Prirebex.Model.Interface
{ 
    public interface IAdjustmentModel : IInputModel, IInputDataModel, ILockable, ITableModel, ICellNoteContainer, IFormatStringProvider
    {
        ISeriesModel Factors { get; }

        int Base { get; set; }

        int CutOff { get; set; }
    }
}
