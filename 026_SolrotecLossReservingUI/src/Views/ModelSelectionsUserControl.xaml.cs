/*
 * Checkbox panel for choosing which stochastic models to run. On load it sets the group labels and
 * appends "-Disabled" to each group whose NovusCertificateVM flag is false. Select All checks the
 * ODP, Mack and Hayne boxes only for groups whose flag is true, and also checks the GLM box.
 * Deselect All clears every box regardless of flags.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    public partial class ModelSelectionsUserControl
    {
        public ModelSelectionsUserControl()
        {
            InitializeComponent();
            // Handlers are attached in code, not XAML. Loaded can fire more than once, but it only
            // rewrites the same texts.
            Loaded += ModelSelectionsUserControl_Loaded;
            SelectAll.Click += SelectAll_Click;
            DeselectAll.Click += DeselectAll_Click;
        }

        private void ModelSelectionsUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            mackLabel.Text = "Mack Bootstrap";
            odpLabel.Text = "ODP Bootstrap";
            hayneLabel.Text = "Hayne MLE";
            glmLabel.Text = "Generalized Linear Model";

            // Groups whose flag is true keep the companion text from the XAML.
            if (NovusCertificateVM.OdpBootstrap == false)
            {
                odpDisabled.Text = "-Disabled";
            }

            if (NovusCertificateVM.Mack == false)
            {
                mackDisabled.Text = "-Disabled";
            }

            if (NovusCertificateVM.HayneMLE == false)
            {
                hayneDisabled.Text = "-Disabled";
            }

            if (NovusCertificateVM.GLM == false)
            {
                glmDisabled.Text = "-Disabled";
            }
        }

        /// <summary>
        /// Checks six ODP boxes, two Mack boxes and eight Hayne boxes, each group only when its
        /// flag is true.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (NovusCertificateVM.OdpBootstrap)
            {
                ODP_PaidCLEnable.IsChecked = true;
                ODP_IncdCLEnable.IsChecked = true;
                ODP_PaidBFEnable.IsChecked = true;
                ODP_IncdBFEnable.IsChecked = true;
                ODP_PaidCCEnable.IsChecked = true;
                ODP_IncdCCEnable.IsChecked = true;
            }

            if (NovusCertificateVM.Mack)
            {
                Mack_PaidUltimate_RunInclude.IsChecked = true;
                Mack_PaidTimeHorizon_RunInclude.IsChecked = true;
            }

            if (NovusCertificateVM.HayneMLE)
            {
                HayneMLE_BQ_Severity_RunInclude.IsChecked = true;
                HayneMLE_BQ_Frequency_RunInclude.IsChecked = true;
                HayneMLE_CC_Severity_RunInclude.IsChecked = true;
                HayneMLE_CC_Frequency_RunInclude.IsChecked = true;
                HayneMLE_CL_Severity_RunInclude.IsChecked = true;
                HayneMLE_CL_Frequency_RunInclude.IsChecked = true;
                HayneMLE_HC_Severity_RunInclude.IsChecked = true;
                HayneMLE_HC_Frequency_RunInclude.IsChecked = true;
            }

            GLM_PaidUltimate_RunInclude.IsChecked = true;
        }

        /// <summary>
        /// Clears all seventeen boxes without checking flags, so boxes of disabled groups are
        /// cleared too.
        /// </summary>
        private void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            ODP_PaidCLEnable.IsChecked = false;
            ODP_IncdCLEnable.IsChecked = false;
            ODP_PaidBFEnable.IsChecked = false;
            ODP_IncdBFEnable.IsChecked = false;
            ODP_PaidCCEnable.IsChecked = false;
            ODP_IncdCCEnable.IsChecked = false;
            Mack_PaidUltimate_RunInclude.IsChecked = false;
            Mack_PaidTimeHorizon_RunInclude.IsChecked = false;
            HayneMLE_BQ_Severity_RunInclude.IsChecked = false;
            HayneMLE_BQ_Frequency_RunInclude.IsChecked = false;
            HayneMLE_CC_Severity_RunInclude.IsChecked = false;
            HayneMLE_CC_Frequency_RunInclude.IsChecked = false;
            HayneMLE_CL_Severity_RunInclude.IsChecked = false;
            HayneMLE_CL_Frequency_RunInclude.IsChecked = false;
            HayneMLE_HC_Severity_RunInclude.IsChecked = false;
            HayneMLE_HC_Frequency_RunInclude.IsChecked = false;
            GLM_PaidUltimate_RunInclude.IsChecked = false;
        }
    }
}
