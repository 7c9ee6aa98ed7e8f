/*
 * Immutable value holding two fitted coefficients, A and B, and the R-squared of the fit; all
 * three are set once by the constructor and then only read.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public struct FitParameters
    {
        private double _a;
        private double _b;
        private double _rSquared;

        public double A { get { return _a; } }

        public double B { get { return _b; } }

        public double RSquared { get { return _rSquared; } }

        public FitParameters(double a, double b, double rSquared)
        {
            _a = a;
            _b = b;
            _rSquared = rSquared;
        }
    }
}
