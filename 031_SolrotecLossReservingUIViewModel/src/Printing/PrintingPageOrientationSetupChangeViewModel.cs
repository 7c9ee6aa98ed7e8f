/*
 * Holds a page orientation for a setup dialog as two bindable flags that the setters keep
 * opposite, and converts to and from the PageOrientation enum.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPageOrientationSetupChangeViewModel : BindableBase
    {
        private bool _isLandscape = false;
        private bool _isPortrait = false;

        /// <summary>
        /// Defaults to portrait.
        /// </summary>
        public PrintingPageOrientationSetupChangeViewModel()
        {
            _isPortrait = true;
            _isLandscape = false;
        }
        /// <summary>
        /// Both flags start false here, so SetPageOrientation always passes the setters' equality
        /// checks and raises notifications.
        /// </summary>
        public PrintingPageOrientationSetupChangeViewModel(PageOrientation pageOrientation)
        {
            SetPageOrientation(pageOrientation);
        }

        #region Public Properties
        public bool IsLandscape
        {
            get
            {
                return _isLandscape;
            }

            set
            {
                if (_isLandscape == value) return;

                _isLandscape = value;
                // Setting either flag forces the other to its opposite and notifies both, so radio
                // buttons bound to them stay in step.
                _isPortrait = !_isLandscape;
                this.OnPropertyChanged(() => IsPortrait);
                this.OnPropertyChanged(() => IsLandscape);
            }
        }
        public bool IsPortrait
        {
            get
            {
                return _isPortrait;
            }

            set
            {
                if (_isPortrait == value) return;

                _isPortrait = value;
                _isLandscape = !_isPortrait;
                this.OnPropertyChanged(() => IsPortrait);
                this.OnPropertyChanged(() => IsLandscape);
            }
        }
        #endregion

        public void SetPageOrientation(PageOrientation pageOrientation)
        {
            // Any value other than Landscape is treated as portrait.
            if (pageOrientation == PageOrientation.Landscape)
            {
                IsLandscape = true;
                return;
            }
            IsPortrait = true;
        }
        public PageOrientation GetPageOrientation()
        {
            if (IsLandscape)
            {
                return PageOrientation.Landscape;
            }
            else
            {
                return PageOrientation.Portrait;
            }
        }        
    }
}
