
/*
 * Small model contracts. They cover indexed access to the rows of one block, a number format
 * string, and a lockable input that exposes incremental and cumulative tables and can switch
 * formula-driven mode on or off.
 */
namespace Prirebex.Model.Interface
{
    public interface IBlockProvider
    {
        int Length { get; }

        string GetTitle(int relativeIndex);

        DoubleValue GetValue(int relativeIndex, int secondaryIndex);

        CellState GetCellState(int relativeIndex, int secondaryIndex);

        void SetValue(int relativeIndex, int secondaryIndex, double value);

        string GetNumberFormat(int relativeIndex, int secondaryIndex);

        ExhibitReference GetReference(int relativeIndex);

        string GetAlternateTitle(int relativeIndex);
    }

    public interface IFormatStringProvider
    {
        string NumberFormat { get; }
    }

    public interface IInputDataModel : ILockable
    {
        IDataTable Incremental { get; }

        IDataTable Cumulative { get; }

        void SetFormulaDriven(bool enable);
    }
}
