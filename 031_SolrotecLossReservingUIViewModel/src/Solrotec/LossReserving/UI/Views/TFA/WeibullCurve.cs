/*
 * Fits a Weibull tail by making ln(ln(y/(y − 1))) linear in ln(age + c), and rebuilds the factor
 * as 1 / (1 − exp(−e^a·(age + c)^b)). Under FitNegative the pair becomes ln(ln(1/(1 − y))) and 1 −
 * exp(−e^a·(age + c)^b), so each GetIncFactor inverts its TransformY.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Views.TFA
{
	public class WeibullCurve : TailFactorAnalysis
	{
		public WeibullCurve() : base("Weibull")
		{
		}

		protected override double TransformX(double X)
		{
			return Math.Log(X + _c);
		}

		protected override double TransformY(double Y)
		{
			if (FitNegative)
				return Math.Log(Math.Log(1.0 / (1.0 - Y)));
			else
				return Math.Log(Math.Log(Y / (Y - 1.0)));
		}

		protected override double GetIncFactor(double age)
		{
			if (FitNegative)
				return 1.0 - Math.Exp(-1.0 * Math.Exp(_a) * Math.Pow(age + _c, _b));
			else
				return 1.0 / (1.0 - Math.Exp(-1.0 * Math.Exp(_a) * Math.Pow(age + _c, _b)));
		}

		public override TFACurveType CurveType
		{
			get { return TFACurveType.Weibull; }
		}
	}
}
