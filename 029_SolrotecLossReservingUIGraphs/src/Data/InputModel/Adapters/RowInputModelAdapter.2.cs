namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters
{
}
