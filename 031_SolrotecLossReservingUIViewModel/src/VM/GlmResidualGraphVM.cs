using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The residual graphs of the GLM: "Before" plots the Pearson residuals, "After" the deviance
    /// residuals. The views raise NotifyParameterAdded once a parameter picked on a graph has been
    /// added to the model.
    /// </summary>
    public class GlmResidualGraphVM : ResidualGraphVMBase<IGlmResidualGraphDataSet>
    {
        public InteractionRequest<Notification> NotifyParameterAdded { get; } = new InteractionRequest<Notification>();

        protected override double[,] GetResidualPlots(IGlmResidualGraphDataSet data) => data.ResPlots1;
    }
}
