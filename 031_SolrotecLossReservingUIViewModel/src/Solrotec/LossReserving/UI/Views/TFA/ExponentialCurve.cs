/*
 * Fits an exponential tail by making ln(y − 1) linear in age, or ln(1 − y) when FitNegative is
 * set. The incremental factor is rebuilt as 1 ± exp(a + b·age). The constant offset plays no part,
 * so SupportsConstant is false.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Views.TFA
{
	public class ExponentialCurve : TailFactorAnalysis
	{
		public ExponentialCurve() : base("Exponential")
		{
		}

		public override bool SupportsConstant { get { return false; } }

		protected override double TransformX(double X)
		{
			return X;
		}

		protected override double TransformY(double Y)
		{
			if (FitNegative)
				return Math.Log(1.0 - Y);
			else
				return Math.Log(Y - 1.0);
		}

		protected override double GetIncFactor(double age)
		{
			if (FitNegative)
				return 1.0 - Math.Exp(_a + _b * age);
			else
				return 1.0 + Math.Exp(_a + _b * age);
		}

		public override TFACurveType CurveType
		{
			get { return TFACurveType.Exponential; }
		}
	}
}
