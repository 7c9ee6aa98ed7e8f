/*
 * Fits an inverse power tail by transforming age to ln(1/(age + c)), so that ln(y − 1), or ln(1 −
 * y) under FitNegative, becomes linear. The factor is rebuilt as 1 ± e^a·(age + c)^−b. Example: a
 * = 0, b = 2, c = 0 and age 4 give 1 + 1/16 = 1.0625.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Views.TFA
{
	public class InversePowerCurve : TailFactorAnalysis
	{
		public InversePowerCurve() : base("Inverse Power")
		{
		}

		protected override double TransformX(double X)
		{
			return Math.Log(1.0 / (X + _c));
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
				return 1.0 - Math.Exp(_a) * Math.Pow(age + _c, -1.0 * _b);
			else
				return 1.0 + Math.Exp(_a) * Math.Pow(age + _c, -1.0 * _b);
		}

		public override TFACurveType CurveType
		{
			get { return TFACurveType.Inverse_Power; }
		}

	}
}
