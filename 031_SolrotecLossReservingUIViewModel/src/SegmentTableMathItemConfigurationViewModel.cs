/*
 * Wraps one catalog table as a grid row, holding the category it was loaded under and its chosen
 * calculation rule, and deriving display texts from both. Option is set by the dialog view model,
 * and Formula and IsApplied are both derived from it.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Belnevan.Client.Common;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class SegmentTableMathItemConfigurationViewModel : BindableBase
    {
        private TableFormulaOption _option;

        public SegmentTableMathItemConfigurationViewModel(CatalogItem table, DataObjectCategory tableCategory)
        {
            TableItem = table;
            TableCategory = tableCategory;
        }

        public CatalogItem TableItem { get; private set; }

        /// <summary>
        /// This is DisplayId, used for sorting, not the CatalogItem.Id used for locking.
        /// </summary>
        public int Id
        {
            get
            {
                return TableItem.DisplayId;
            }
        }

        public string Name
        {
            get
            {
                return TableItem.Name;
            }
        }

        public DataObjectCategory TableCategory { get; set; }

        /// <summary>
        /// User-defined tables read "User Defined" in every category except SDFs; Results and
        /// TableAndColumnDevelopment both show as "Results".
        /// </summary>
        public string TableCategoryName
        {
            get
            {
                if (TableItem.IsUserDefined && TableCategory != DataObjectCategory.ScalingDataFunctions)
                    return "User Defined";

                switch (TableCategory)
                {
                    case DataObjectCategory.Inputs:
                        return "Inputs";
                    case DataObjectCategory.Results:
                    case DataObjectCategory.TableAndColumnDevelopment:
                        return "Results";
                    case DataObjectCategory.Assumptions:
                        return "Assumptions";
                    case DataObjectCategory.ScalingDataFunctions:
                        return "SDFs";
                    default:
                        return TableCategory.ToString();
                }
            }
        }

        /// <summary>
        /// Empty when there is no rule and a fixed label for the segment-formula default. Otherwise
        /// it is the option's label, which is null when its segment was not found.
        /// </summary>
        public string Formula 
        { 
            get 
            {
                if (_option == null || _option.Formula == null)
                    return string.Empty;

                if (_option.Formula == SourceSegmentReference.Default)
                    return "Segment formula";

                return _option.Label;
            } 
        }

		public bool IsApplied
		{
			get
			{
				return _option != null && _option.Formula != null;
			}
		}
 
        /// <summary>
        /// Every assignment raises a change for Formula only, even when the value is unchanged;
        /// IsApplied gets no notification.
        /// </summary>
        internal TableFormulaOption Option
        {
            get {  return _option;  }
            set
            {
                _option = value;
                OnPropertyChanged("Formula");
            }
        }
	}
}
