/*
 * Lets the user pick a CSV file, imports it through the current external data manager with a fixed
 * record layout, and then shows how long the import took. The layout comes from RecordDefinition:
 * AccDate as a yearly period, EvalDate as a monthly development date, two class fields and
 * thirteen incremental data fields. The request is confirmed and called back only when a file is
 * chosen. Cancelling the picker returns without a callback.
 */
using Prism.Interactivity.InteractionRequest;
using CommonServiceLocator;
using Microsoft.Win32;
using Solrotec.Data;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class LoadCSVFileAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;
         
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV documents (.csv)|*.csv";

            if (dlg.ShowDialog() == true)
            {
                // The stopwatch times the import only, not the file dialog.
                var sw = Stopwatch.StartNew();
                // The manager is resolved from the service locator on each import; the "Default"
                // name and the fixed date are passed to Import as they are.
                ServiceLocator.Current.GetInstance<ExternalDataManager>()
                    .Current
                    .Import(dlg.FileName, "Default", RecordDefinition, new System.DateTime(2013, 12, 31));

                // Blocking message box: confirmation and callback follow only after the user
                // dismisses it.
                MessageBox.Show("Loaded in " + sw.Elapsed.TotalSeconds.ToString() + " sec");
                ((Confirmation)interaction.Context).Confirmed = true;
                interaction.Callback();
            }
        }
           
        /// <summary>
        /// Builds a new definition on every read, so each import gets its own instance. Both period
        /// fields use the "m/y" format; all data fields are flagged incremental.
        /// </summary>
        protected RecordDefinition RecordDefinition
        {
            get
            {
                var maxDef = new RecordDefinition()
                {
                    DateFields = new PeriodField[]{
                        new PeriodField(){Name = "AccDate",PeriodType=DatePeriodUnit.Year, Format = "m/y"}
                    },
                    DevelopmentDate = new PeriodField() { Name = "EvalDate", PeriodType = DatePeriodUnit.Month, Format = "m/y" },
                    ClassFields = new ClassField[]
                    {
                        new ClassField(){Name = "State"},
                        new ClassField(){Name = "LOB"}
                    },
                    DataFields = new DataField[]{
                        new DataField(){Name = "PaidLoss", Incremental=true},
                        new DataField(){Name = "PaidDCC", Incremental=true},
                        new DataField(){Name = "PaidAOE", Incremental=true},
                        new DataField(){Name = "CaseLossReserve", Incremental=true},
                        new DataField(){Name = "CaseDCCReserve", Incremental=true},
                        new DataField(){Name = "AOEResv", Incremental=true},
                        new DataField(){Name = "SS", Incremental=true},
                        new DataField(){Name = "ReportedCount", Incremental=true},
                        new DataField(){Name = "ClosedNoPaymentCount", Incremental=true},
                        new DataField(){Name = "OpenCount", Incremental=true},
                        new DataField(){Name = "Closed Claims", Incremental=true},
                        new DataField(){Name = "ClosedWithPaymentCount", Incremental=true},
                        new DataField(){Name = "EP", Incremental=true},
                    }
                };
                return maxDef;

            }
        }
    }
}
