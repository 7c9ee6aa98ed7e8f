/*
 * Moves the project's term-discount settings to and from a TermDiscount object that ZentaBex uses
 * as a stochastic table. GetTermDiscount reads each setting from Settings.TermDiscountVM into a
 * new object, storing the two enum settings as their names. SetTermDiscount writes the same fields
 * back and parses those names into the view model's enum types. A save-and-restore round trip
 * therefore depends on the names produced by ToString in GetTermDiscount still being names in the
 * view model's enums when SetTermDiscount parses them.
 */
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
	/// <summary>
	/// Provides a wrapper around a project view models that makes it look like it has interfaces that ZentaBex expects a
	/// stochastic table to implement.
	/// </summary>
	public class ProjectViewModelStochasticTables
	{
		/// <summary>
		/// Both methods reach Settings.TermDiscountVM through this field on every call rather than
		/// holding on to it, so they act on whatever term-discount view model the project has at
		/// that moment.
		/// </summary>
		private readonly ProjectViewModel projectViewModel;

		/// <summary>
		/// Returns an instance of class with specified project view models.
		/// </summary>
		/// <param name="projectViewModel"></param>
		public ProjectViewModelStochasticTables(ProjectViewModel projectViewModel)
		{
			// There is no null check, so a null view model only shows up later, when
			// GetTermDiscount or SetTermDiscount first dereferences it.
			this.projectViewModel = projectViewModel;
		}

        /// <summary>
        /// This returns the stochastic table we need for ZentaBex.
        /// </summary>
        /// <returns>The stochastic table we need for ZentaBex. (read only)</returns>
        public TermDiscount GetTermDiscount()
        {
            // A new object is built on each call. TermDiscountRatesState and TermDiscountMode are
            // enums on the view model and are stored as their names, so a mode value named Manual
            // would be stored as the string "Manual".
            return new TermDiscount
            {
                TermStructure = projectViewModel.Settings.TermDiscountVM.TermStructure,
                LobAggrDiscFactors = projectViewModel.Settings.TermDiscountVM.LobAggr_discFactors,
                TermDiscountListSelectedIndex = projectViewModel.Settings.TermDiscountVM.TermDiscountListSelectedIndex,
                TermDiscountRatesState = projectViewModel.Settings.TermDiscountVM.TermDiscountRatesState.ToString(),
                Currency = projectViewModel.Settings.TermDiscountVM.Currency,
                HasTermDiscountListChanged = projectViewModel.Settings.TermDiscountVM.HasTermDiscountListChanged,
                Year = projectViewModel.Settings.TermDiscountVM.Year,
                AnnualRate = projectViewModel.Settings.TermDiscountVM.AnnualRate,
                TermDiscountMode = projectViewModel.Settings.TermDiscountVM.TermDiscountMode.ToString(),
                DefaultPeriodListSelectedIndex = projectViewModel.Settings.TermDiscountVM.DefaultPeriodListSelectedIndex,
                CurrencyOptionListSelectedIndex = projectViewModel.Settings.TermDiscountVM.CurrencyOptionListSelectedIndex,
                LiquidityPremiumOptionListSelectedIndex = projectViewModel.Settings.TermDiscountVM.LiquidityPremiumOptionListSelectedIndex,
                ViewRate = projectViewModel.Settings.TermDiscountVM.ViewRate,
                LastIndexFiles = projectViewModel.Settings.TermDiscountVM.LastIndexFiles,
                LastIndexRates = projectViewModel.Settings.TermDiscountVM.LastIndexRates
            };
        }

        /// <summary>
        /// Allows you to set the stochastic table.
        /// </summary>
        /// <param name="termDiscount"></param>
        public void SetTermDiscount(TermDiscount termDiscount)
        {
            // A null argument leaves every setting as it was instead of clearing them.
            if (termDiscount == null) return;

            projectViewModel.Settings.TermDiscountVM.Currency = termDiscount.Currency;
            projectViewModel.Settings.TermDiscountVM.TermStructure = termDiscount.TermStructure;
            projectViewModel.Settings.TermDiscountVM.LobAggr_discFactors = termDiscount.LobAggrDiscFactors;
            projectViewModel.Settings.TermDiscountVM.TermDiscountListSelectedIndex = termDiscount.TermDiscountListSelectedIndex;
            // Enum.Parse is case-sensitive here. It throws for a null string or for a name that is
            // not in VM.TermDiscountRatesState, and by then the fields above have already been
            // assigned.
            projectViewModel.Settings.TermDiscountVM.TermDiscountRatesState =
                (VM.TermDiscountRatesState)System.Enum.Parse(typeof(VM.TermDiscountRatesState), termDiscount.TermDiscountRatesState);
            projectViewModel.Settings.TermDiscountVM.Currency = termDiscount.Currency;
            projectViewModel.Settings.TermDiscountVM.HasTermDiscountListChanged = termDiscount.HasTermDiscountListChanged;
            projectViewModel.Settings.TermDiscountVM.Year = termDiscount.Year;
            projectViewModel.Settings.TermDiscountVM.AnnualRate = termDiscount.AnnualRate;
            // This parse follows the same rule. If it throws, every field above keeps its new
            // value, and DefaultPeriodListSelectedIndex and the fields after it are not assigned.
            projectViewModel.Settings.TermDiscountVM.TermDiscountMode = (VM.TermDiscountMode)System.Enum.Parse(typeof(VM.TermDiscountMode), termDiscount.TermDiscountMode);
            projectViewModel.Settings.TermDiscountVM.DefaultPeriodListSelectedIndex = termDiscount.DefaultPeriodListSelectedIndex;
            projectViewModel.Settings.TermDiscountVM.CurrencyOptionListSelectedIndex = termDiscount.CurrencyOptionListSelectedIndex;
            projectViewModel.Settings.TermDiscountVM.LiquidityPremiumOptionListSelectedIndex = termDiscount.LiquidityPremiumOptionListSelectedIndex;
            projectViewModel.Settings.TermDiscountVM.ViewRate = termDiscount.ViewRate;
            projectViewModel.Settings.TermDiscountVM.LastIndexFiles = termDiscount.LastIndexFiles;
            projectViewModel.Settings.TermDiscountVM.LastIndexRates = termDiscount.LastIndexRates;
        }
    }
}
