/*
 * Exposes each IRVM operation as a typed .NET method over the inherited LossReserving routines.
 * Every method follows the same path. It boxes its inputs into an object array and calls the base
 * method of the same name with the number of outputs wanted and a null array passed by ref. It
 * then copies that many leading entries into an MWArray array, converts them with
 * MWArray.ConvertToNativeTypes against a parallel Type array, and casts each result by position.
 * The methods keep no fields of their own, so calls need no set order. Overloads differ in which
 * inputs are sent, how many outputs are requested, and whether the first output is returned or
 * written to an out parameter.
 */
#region Using Directives

using System;

using RVMServiceNative;

using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

#endregion

namespace LossReservingIRVM;

/// <summary>
/// LossReservingIRVM implements IRVM on top of LossReserving,
/// converting arguments and results between native .NET types
/// and MWArray values.
/// </summary>
public class LossReservingIRVM : LossReserving, IRVM
{
    #region IRVM Members

    /// <summary>
    /// Requests two outputs: position 0 becomes the status ds and position 1 the correlation
    /// results, matching the order of the types array. This form returns nothing, while the
    /// overload below runs the same steps and returns the status instead of writing it to an out
    /// parameter.
    /// </summary>
    public void calcCorrelation(out RVMService.RVMStatus ds, out RVMService.CorrelationResults CorrResults, string ResidCorrMethod, RVMService.CoreResiduals[] ResidualArray)
    {
        // Inputs reach the base call by position, so the order in this array is the order the base
        // routine sees; swapping the two elements would hand it the residual array first.
        object[] args = new object[] {ResidCorrMethod, ResidualArray};
        // Starts null; the base call fills it through the ref parameter, and it is read only after
        // that call returns.
        object[] stream = null;

        // The first argument is the count of outputs requested; it must be at least 2 here because
        // the copy below reads indexes 0 and 1.
        base.calcCorrelation(2, ref stream, args);
        // Each entry gives the .NET type for the output at the same index; its length and order
        // must match margs, or a value is converted to the wrong type.
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.CorrelationResults)};
        MWArray[] margs = new MWArray[ 2 ];
        // Array.Copy from object[] into MWArray[] checks each element, so it throws
        // InvalidCastException if an output is not an MWArray and ArgumentException if stream
        // holds fewer than 2 entries.
        Array.Copy( stream, margs, 2 );
        // stream is reused for the converted values; after this line its entries are .NET objects
        // in the same positions, no longer MWArray values.
        stream = MWArray.ConvertToNativeTypes( margs, types );
        // Each cast relies on the types entry at the same index; changing one without the other
        // fails here with InvalidCastException.
        CorrResults = (RVMService.CorrelationResults)stream[1];
        ds = (RVMService.RVMStatus)stream[0];
    }

    /// <summary>
    /// Same two-output call as the void overload above, with the status returned rather than
    /// written to ds.
    /// </summary>
    public RVMService.RVMStatus calcCorrelation(out RVMService.CorrelationResults CorrResults, string ResidCorrMethod, RVMService.CoreResiduals[] ResidualArray)
    {
        RVMService.RVMStatus ret;
        object[] args = new object[] {ResidCorrMethod, ResidualArray};
        object[] stream = null;

        base.calcCorrelation(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.CorrelationResults)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        CorrResults = (RVMService.CorrelationResults)stream[1];
        ret = (RVMService.RVMStatus)stream[0];
        return ret;
    }

    /// <summary>
    /// Sends only the segment data; the overload below adds a Parameterization as a second input.
    /// Both request a single output and read it back as HeaderDates.
    /// </summary>
    public RVMService.HeaderDates setDates(RVMService.SegmentData sd)
    {
        RVMService.HeaderDates h;
        object[] args = new object[] {sd};
        object[] stream = null;

        base.setDates(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.HeaderDates)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        h = (RVMService.HeaderDates)stream[0];
        return h;
    }

    public RVMService.HeaderDates setDates(RVMService.SegmentData sd, RVMService.Parameterization di)
    {
        RVMService.HeaderDates h;
        // Adding di as a second element gives the base routine two inputs instead of one; the
        // output handling is unchanged from the one-argument form.
        object[] args = new object[] {sd, di};
        object[] stream = null;

        base.setDates(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.HeaderDates)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        h = (RVMService.HeaderDates)stream[0];
        return h;
    }

    /// <summary>
    /// Passes one string input and returns the single output converted to a jagged double array.
    /// </summary>
    public double[][] tag2mat(string inString)
    {
        double[][] outmat;
        object[] args = new object[] {inString};
        object[] stream = null;

        base.tag2mat(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// The binfun overloads all send fcn plus two operands and request one output; they differ only
    /// in operand shapes. Whenever either operand is a jagged double[][], the result is converted
    /// to double[][]; when neither is, it is converted to double[]. For example, a double and a
    /// double[][] give double[][], while a double and a double[] give double[].
    /// </summary>
    public double[][] binfun(string fcn, double[][] inmat1, double[][] inmat2)
    {
        double[][] outmat;
        // Operands are boxed in their .NET shapes, and inmat1 always precedes inmat2, so swapping
        // the arguments changes which operand the base routine receives first.
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        // One output is requested, so only stream[0] is copied and converted below.
        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// A one-dimensional first operand with a jagged second operand; the result is still converted
    /// as double[][].
    /// </summary>
    public double[][] binfun(string fcn, double[] inmat1, double[][] inmat2)
    {
        double[][] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// Mirror of the overload above: jagged first operand, one-dimensional second, jagged result.
    /// </summary>
    public double[][] binfun(string fcn, double[][] inmat1, double[] inmat2)
    {
        double[][] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// The scalar first operand is boxed as a double, so the base call gets a plain number in that
    /// position.
    /// </summary>
    public double[][] binfun(string fcn, double inmat1, double[][] inmat2)
    {
        double[][] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// Scalar second operand, mirroring the overload above, with a jagged result.
    /// </summary>
    public double[][] binfun(string fcn, double[][] inmat1, double inmat2)
    {
        double[][] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// With two one-dimensional operands the output is converted to double[], so the types entry
    /// and the cast must change together; changing only one of them fails at the cast.
    /// </summary>
    public double[] binfun(string fcn, double[] inmat1, double[] inmat2)
    {
        double[] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[])stream[0];
        return outmat;
    }

    /// <summary>
    /// Scalar first operand with a one-dimensional second; the result is double[].
    /// </summary>
    public double[] binfun(string fcn, double inmat1, double[] inmat2)
    {
        double[] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[])stream[0];
        return outmat;
    }

    /// <summary>
    /// One-dimensional first operand with a scalar second; the result is double[].
    /// </summary>
    public double[] binfun(string fcn, double[] inmat1, double inmat2)
    {
        double[] outmat;
        object[] args = new object[] {fcn, inmat1, inmat2};
        object[] stream = null;

        base.binfun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[])stream[0];
        return outmat;
    }

    /// <summary>
    /// The unafun overloads send fcn and one operand and request one output converted to the
    /// operand's rank: jagged in gives jagged out.
    /// </summary>
    public double[][] unafun(string fcn, double[][] inmat)
    {
        double[][] outmat;
        object[] args = new object[] {fcn, inmat};
        object[] stream = null;

        base.unafun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[][])stream[0];
        return outmat;
    }

    /// <summary>
    /// One-dimensional counterpart; the types entry is double[] to match the return type.
    /// </summary>
    public double[] unafun(string fcn, double[] inmat)
    {
        double[] outmat;
        object[] args = new object[] {fcn, inmat};
        object[] stream = null;

        base.unafun(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        outmat = (double[])stream[0];
        return outmat;
    }

    /// <summary>
    /// Requests three outputs: A2A at index 0, A2U at 1 and LinkRatios at 2. The four
    /// LinkRatioAverage overloads send five, five, four or two inputs, so a caller leaves out
    /// trailing inputs by picking a shorter overload.
    /// </summary>
    public void LinkRatioAverage(out double[] A2A, out double[] A2U, out double[][] LinkRatios, double[][] CumTri, int[][] CalPerMat, int[][] OutlierTri, int clnyears, bool finalone)
    {
        // clnyears and finalone are boxed as int and bool after the three arrays; inputs are
        // matched by position, so they must stay last.
        object[] args = new object[] {CumTri, CalPerMat, OutlierTri, clnyears, finalone};
        object[] stream = null;

        // The 3 here, the length of margs and the number of types must all agree; any one of them
        // changed alone misreads or overruns the output array.
        base.LinkRatioAverage(3, ref stream, args);
        Type [] types = new Type[] { typeof(double[]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        // Assignments run in index order 1, 2, 0; each reads its own converted slot, so the order
        // of these lines has no effect.
        A2U = (double[])stream[1];
        LinkRatios = (double[][])stream[2];
        A2A = (double[])stream[0];
    }

    /// <summary>
    /// Same five inputs and three outputs as above, with A2A returned.
    /// </summary>
    public double[] LinkRatioAverage(out double[] A2U, out double[][] LinkRatios, double[][] CumTri, int[][] CalPerMat, int[][] OutlierTri, int clnyears, bool finalone)
    {
        double[] A2A;
        object[] args = new object[] {CumTri, CalPerMat, OutlierTri, clnyears, finalone};
        object[] stream = null;

        base.LinkRatioAverage(3, ref stream, args);
        Type [] types = new Type[] { typeof(double[]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        A2U = (double[])stream[1];
        LinkRatios = (double[][])stream[2];
        A2A = (double[])stream[0];
        return A2A;
    }

    public void LinkRatioAverage(out double[] A2A, out double[] A2U, out double[][] LinkRatios, double[][] CumTri, int[][] CalPerMat, int[][] OutlierTri, int clnyears)
    {
        // finalone is left out, so only four inputs are sent.
        object[] args = new object[] {CumTri, CalPerMat, OutlierTri, clnyears};
        object[] stream = null;

        base.LinkRatioAverage(3, ref stream, args);
        Type [] types = new Type[] { typeof(double[]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        A2U = (double[])stream[1];
        LinkRatios = (double[][])stream[2];
        A2A = (double[])stream[0];
    }

    public void LinkRatioAverage(out double[] A2A, out double[] A2U, out double[][] LinkRatios, double[][] CumTri, int[][] CalPerMat)
    {
        // Sends only CumTri and CalPerMat; OutlierTri, clnyears and finalone are not passed.
        object[] args = new object[] {CumTri, CalPerMat};
        object[] stream = null;

        base.LinkRatioAverage(3, ref stream, args);
        Type [] types = new Type[] { typeof(double[]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        A2U = (double[])stream[1];
        LinkRatios = (double[][])stream[2];
        A2A = (double[])stream[0];
    }

    /// <summary>
    /// Requests five outputs, all converted to jagged double arrays, so A2A and A2U come back
    /// two-dimensional here, unlike in LinkRatioAverage and ChainLadderRes.
    /// </summary>
    public void MackLadderRes(out double[][] A2A, out double[][] A2U, out double[][] PredIncTri, out double[][] StDevA2AData, out double[][] StDevA2ADataO, double[][] CalPerMat, double[][] CumTri, double[][] OutlierTri, int clnyears)
    {
        // CalPerMat comes first here, while LinkRatioAverage sends CumTri first; each call's own
        // order must be kept.
        object[] args = new object[] {CalPerMat, CumTri, OutlierTri, clnyears};
        object[] stream = null;

        base.MackLadderRes(5, ref stream, args);
        Type [] types = new Type[] { typeof(double[][]), typeof(double[][]), typeof(double[][]), typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 5 ];
        Array.Copy( stream, margs, 5 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        A2U = (double[][])stream[1];
        PredIncTri = (double[][])stream[2];
        StDevA2AData = (double[][])stream[3];
        StDevA2ADataO = (double[][])stream[4];
        A2A = (double[][])stream[0];
    }

    /// <summary>
    /// Requests only the first output; the overload below sends the same inputs, asks for two
    /// outputs and also yields PaidPattern.
    /// </summary>
    public double[][] ApplyPaidPattern2Incd(double[][] ProjcIncIncd, double[][] ProjIncPaid)
    {
        double[][] AdjProjIncPaid;
        object[] args = new object[] {ProjcIncIncd, ProjIncPaid};
        object[] stream = null;

        base.ApplyPaidPattern2Incd(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        AdjProjIncPaid = (double[][])stream[0];
        return AdjProjIncPaid;
    }

    public void ApplyPaidPattern2Incd(out double[][] AdjProjIncPaid, out double[][] PaidPattern, double[][] ProjcIncIncd, double[][] ProjIncPaid)
    {
        object[] args = new object[] {ProjcIncIncd, ProjIncPaid};
        object[] stream = null;

        // Count 2 requests both the adjusted projection and the pattern; the one-output overload
        // never converts the pattern.
        base.ApplyPaidPattern2Incd(2, ref stream, args);
        Type [] types = new Type[] { typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        PaidPattern = (double[][])stream[1];
        AdjProjIncPaid = (double[][])stream[0];
    }

    /// <summary>
    /// Requests seven outputs: A2A and A2U as one-dimensional arrays, the other five as jagged
    /// arrays, in the order listed in types. OutlierTri is int[][] here, whereas MackLadderRes
    /// takes it as double[][].
    /// </summary>
    public void ChainLadderRes(out double[] A2A, out double[] A2U, out double[][] PredIncTri, out double[][] UnsPearsonRes, out double[][] StDevA2AData, out double[][] StDevA2ADataO, out double[][] hatInv, double[][] CalPerMat, double[][] CumTri, int[][] OutlierTri, int clnyears)
    {
        object[] args = new object[] {CalPerMat, CumTri, OutlierTri, clnyears};
        object[] stream = null;

        base.ChainLadderRes(7, ref stream, args);
        // Seven types for seven outputs, with hatInv last at index 6.
        Type [] types = new Type[] { typeof(double[]), typeof(double[]), typeof(double[][]), typeof(double[][]), typeof(double[][]), typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 7 ];
        Array.Copy( stream, margs, 7 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        A2U = (double[])stream[1];
        PredIncTri = (double[][])stream[2];
        UnsPearsonRes = (double[][])stream[3];
        StDevA2AData = (double[][])stream[4];
        StDevA2ADataO = (double[][])stream[5];
        hatInv = (double[][])stream[6];
        A2A = (double[])stream[0];
    }

    /// <summary>
    /// Sends five inputs, the segment data first, and reads a single ParameterResults output.
    /// </summary>
    public RVMService.ParameterResults CalcResiduals(RVMService.SegmentData sLob, RVMService.Parameterization sT, double[][] EarnedExposures, double[][] DiagFactors, double[][] UltPremiums)
    {
        RVMService.ParameterResults pr;
        object[] args = new object[] {sLob, sT, EarnedExposures, DiagFactors, UltPremiums};
        object[] stream = null;

        base.CalcResiduals(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.ParameterResults)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        pr = (RVMService.ParameterResults)stream[0];
        return pr;
    }

    /// <summary>
    /// Two outputs: status at index 0 and residuals at index 1. This overload returns the status;
    /// the next one writes it to stat.
    /// </summary>
    public RVMService.RVMStatus CalcOdpResiduals(out RVMService.CoreResiduals Residuals, RVMService.SegmentData sLob, RVMService.Parameterization sT)
    {
        RVMService.RVMStatus stat;
        object[] args = new object[] {sLob, sT};
        object[] stream = null;

        base.CalcOdpResiduals(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.CoreResiduals)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        Residuals = (RVMService.CoreResiduals)stream[1];
        stat = (RVMService.RVMStatus)stream[0];
        return stat;
    }

    public void CalcOdpResiduals(out RVMService.RVMStatus stat, out RVMService.CoreResiduals Residuals, RVMService.SegmentData sLob, RVMService.Parameterization sT)
    {
        object[] args = new object[] {sLob, sT};
        object[] stream = null;

        base.CalcOdpResiduals(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.CoreResiduals)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        Residuals = (RVMService.CoreResiduals)stream[1];
        stat = (RVMService.RVMStatus)stream[0];
    }

    /// <summary>
    /// Requests six outputs: three jagged arrays followed by three scalars. Indexes 3 to 5 are
    /// converted to double and unboxed by the casts, so their types entries must stay
    /// typeof(double).
    /// </summary>
    public void MackMethod(out double[][] MackLR, out double[][] MackCV, out double[][] MackStd, out double MackLR_Total, out double MackCV_Total, out double MackStd_Total, RVMService.Parameterization sT, RVMService.SegmentData sLob, double[][] UltPremiums)
    {
        // sT comes before sLob here, the reverse of CalcResiduals, CalcOdpResiduals and the fit
        // methods, which send the segment data first.
        object[] args = new object[] {sT, sLob, UltPremiums};
        object[] stream = null;

        base.MackMethod(6, ref stream, args);
        Type [] types = new Type[] { typeof(double[][]), typeof(double[][]), typeof(double[][]), typeof(double), typeof(double), typeof(double)};
        MWArray[] margs = new MWArray[ 6 ];
        Array.Copy( stream, margs, 6 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        MackCV = (double[][])stream[1];
        MackStd = (double[][])stream[2];
        MackLR_Total = (double)stream[3];
        MackCV_Total = (double)stream[4];
        MackStd_Total = (double)stream[5];
        MackLR = (double[][])stream[0];
    }

    /// <summary>
    /// Takes and returns jagged bool arrays; the result is converted with typeof(bool[][]), not a
    /// double type.
    /// </summary>
    public bool[][] CalcFullDesignMatrix(bool[][] TriMatrix)
    {
        bool[][] OnesMat;
        object[] args = new object[] {TriMatrix};
        object[] stream = null;

        base.CalcFullDesignMatrix(1, ref stream, args);
        Type [] types = new Type[] { typeof(bool[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        OnesMat = (bool[][])stream[0];
        return OnesMat;
    }

    /// <summary>
    /// CalcAdjHat has two forms that send the same three inputs and request one output; this one
    /// returns HatMatrix, and the next writes it to an out parameter.
    /// </summary>
    public double[][] CalcAdjHat(double[][] PredIncTri, double[][] CalPerMat, double[][] UnsPearsonRes)
    {
        double[][] HatMatrix;
        object[] args = new object[] {PredIncTri, CalPerMat, UnsPearsonRes};
        object[] stream = null;

        base.CalcAdjHat(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        HatMatrix = (double[][])stream[0];
        return HatMatrix;
    }

    public void CalcAdjHat(out double[][] HatMatrix, double[][] PredIncTri, double[][] CalPerMat, double[][] UnsPearsonRes)
    {
        object[] args = new object[] {PredIncTri, CalPerMat, UnsPearsonRes};
        object[] stream = null;

        base.CalcAdjHat(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        HatMatrix = (double[][])stream[0];
    }

    /// <summary>
    /// Requests five outputs: a three-level jagged double array at index 0, then two jagged arrays,
    /// a one-dimensional array and another jagged array. nIter, lobName, methodName and
    /// bfReuseApriori are boxed as int, string, string and bool after the two structures.
    /// </summary>
    public void SimChunk(out double[][][] SampledIncTri3d, out double[][] RandomTailFactor, out double[][] TFStdSum, out double[] TFStdN, out double[][] TFStdSumSq, RVMService.SimulationOptions sProject, RVMService.SegmentData sLob, int nIter, string lobName, string methodName, bool bfReuseApriori)
    {
        object[] args = new object[] {sProject, sLob, nIter, lobName, methodName, bfReuseApriori};
        object[] stream = null;

        base.SimChunk(5, ref stream, args);
        Type [] types = new Type[] { typeof(double[][][]), typeof(double[][]), typeof(double[][]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 5 ];
        Array.Copy( stream, margs, 5 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        RandomTailFactor = (double[][])stream[1];
        TFStdSum = (double[][])stream[2];
        TFStdN = (double[])stream[3];
        TFStdSumSq = (double[][])stream[4];
        SampledIncTri3d = (double[][][])stream[0];
    }

    /// <summary>
    /// Same five outputs as above, with the index-0 array returned.
    /// </summary>
    public double[][][] SimChunk(out double[][] RandomTailFactor, out double[][] TFStdSum, out double[] TFStdN, out double[][] TFStdSumSq, RVMService.SimulationOptions sProject, RVMService.SegmentData sLob, int nIter, string lobName, string methodName, bool bfReuseApriori)
    {
        double[][][] SampledIncTri3d;
        object[] args = new object[] {sProject, sLob, nIter, lobName, methodName, bfReuseApriori};
        object[] stream = null;

        base.SimChunk(5, ref stream, args);
        Type [] types = new Type[] { typeof(double[][][]), typeof(double[][]), typeof(double[][]), typeof(double[]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 5 ];
        Array.Copy( stream, margs, 5 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        RandomTailFactor = (double[][])stream[1];
        TFStdSum = (double[][])stream[2];
        TFStdN = (double[])stream[3];
        TFStdSumSq = (double[][])stream[4];
        SampledIncTri3d = (double[][][])stream[0];
        return SampledIncTri3d;
    }

    /// <summary>
    /// Requests only one output, so the four remaining arrays are neither copied nor converted; a
    /// five-output overload is needed to get them.
    /// </summary>
    public double[][][] SimChunk(RVMService.SimulationOptions sProject, RVMService.SegmentData sLob, int nIter, string lobName, string methodName, bool bfReuseApriori)
    {
        double[][][] SampledIncTri3d;
        object[] args = new object[] {sProject, sLob, nIter, lobName, methodName, bfReuseApriori};
        object[] stream = null;

        // Count 1 here against 5 in the overloads above; margs and types shrink to one entry to
        // match.
        base.SimChunk(1, ref stream, args);
        Type [] types = new Type[] { typeof(double[][][])};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        SampledIncTri3d = (double[][][])stream[0];
        return SampledIncTri3d;
    }

    /// <summary>
    /// Returns index 0 and writes the other three outputs; index 1 is unboxed as a single double,
    /// while indexes 2 and 3 are jagged arrays. ratio is boxed as int.
    /// </summary>
    public double[][] getCalPer(out double CurrPer, out double[][] calPerMatNoNAN, out double[][] calPerMatOrigNoNAN, double[][] inmat, int ratio)
    {
        double[][] newmat;
        object[] args = new object[] {inmat, ratio};
        object[] stream = null;

        base.getCalPer(4, ref stream, args);
        Type [] types = new Type[] { typeof(double[][]), typeof(double), typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 4 ];
        Array.Copy( stream, margs, 4 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        CurrPer = (double)stream[1];
        calPerMatNoNAN = (double[][])stream[2];
        calPerMatOrigNoNAN = (double[][])stream[3];
        newmat = (double[][])stream[0];
        return newmat;
    }

    /// <summary>
    /// Sends two strings and converts the single output back to a string, which is returned as
    /// xmlOut.
    /// </summary>
    public string RunService(string xmlIn, string s)
    {
        string xmlOut;
        object[] args = new object[] {xmlIn, s};
        object[] stream = null;

        base.RunService(1, ref stream, args);
        Type [] types = new Type[] { typeof(string)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        xmlOut = (string)stream[0];
        return xmlOut;
    }

    /// <summary>
    /// The calcBaseGraph overloads send the same dr and db and request one, two or three outputs;
    /// pd is always index 0, nd index 1 and bx index 2.
    /// </summary>
    public void calcBaseGraph(out RVMService.BasePlotData pd, out RVMService.NormPlotData nd, out RVMService.BoxPlotData bx, RVMService.ParameterResults dr, RVMService.SegmentData db)
    {
        object[] args = new object[] {dr, db};
        object[] stream = null;

        base.calcBaseGraph(3, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.BasePlotData), typeof(RVMService.NormPlotData), typeof(RVMService.BoxPlotData)};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        nd = (RVMService.NormPlotData)stream[1];
        bx = (RVMService.BoxPlotData)stream[2];
        pd = (RVMService.BasePlotData)stream[0];
    }

    /// <summary>
    /// One output requested, so only pd is converted.
    /// </summary>
    public void calcBaseGraph(out RVMService.BasePlotData pd, RVMService.ParameterResults dr, RVMService.SegmentData db)
    {
        object[] args = new object[] {dr, db};
        object[] stream = null;

        base.calcBaseGraph(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.BasePlotData)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        pd = (RVMService.BasePlotData)stream[0];
    }

    /// <summary>
    /// Two outputs requested: pd and nd, without the box-plot data.
    /// </summary>
    public void calcBaseGraph(out RVMService.BasePlotData pd, out RVMService.NormPlotData nd, RVMService.ParameterResults dr, RVMService.SegmentData db)
    {
        object[] args = new object[] {dr, db};
        object[] stream = null;

        base.calcBaseGraph(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.BasePlotData), typeof(RVMService.NormPlotData)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        nd = (RVMService.NormPlotData)stream[1];
        pd = (RVMService.BasePlotData)stream[0];
    }

    /// <summary>
    /// Same single-output call as the out-parameter form above, with pd returned.
    /// </summary>
    public RVMService.BasePlotData calcBaseGraph(RVMService.ParameterResults dr, RVMService.SegmentData db)
    {
        RVMService.BasePlotData pd;
        object[] args = new object[] {dr, db};
        object[] stream = null;

        base.calcBaseGraph(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.BasePlotData)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        pd = (RVMService.BasePlotData)stream[0];
        return pd;
    }

    /// <summary>
    /// MackFit sends si then di and requests the status at index 0 and ParameterResults at index 1.
    /// </summary>
    public void MackFit(out RVMService.RVMStatus rvmds, out RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MackFit(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
    }

    public RVMService.RVMStatus MackFit(out RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        RVMService.RVMStatus rvmds;
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MackFit(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
        return rvmds;
    }

    /// <summary>
    /// The MleFit overloads request two, three or four outputs, with trix at index 2 and expox at
    /// index 3; the two overloads for each count differ only in whether the status is returned.
    /// </summary>
    public void MleFit(out RVMService.RVMStatus rvmds, out RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MleFit(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
    }

    public RVMService.RVMStatus MleFit(out RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        RVMService.RVMStatus rvmds;
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MleFit(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
        return rvmds;
    }

    public void MleFit(out RVMService.RVMStatus rvmds, out RVMService.ParameterResults dr, out double[][] trix, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        object[] args = new object[] {si, di};
        object[] stream = null;

        // Count 3 adds trix, converted as a jagged double array.
        base.MleFit(3, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        trix = (double[][])stream[2];
        rvmds = (RVMService.RVMStatus)stream[0];
    }

    public RVMService.RVMStatus MleFit(out RVMService.ParameterResults dr, out double[][] trix, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        RVMService.RVMStatus rvmds;
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MleFit(3, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults), typeof(double[][])};
        MWArray[] margs = new MWArray[ 3 ];
        Array.Copy( stream, margs, 3 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        trix = (double[][])stream[2];
        rvmds = (RVMService.RVMStatus)stream[0];
        return rvmds;
    }

    public void MleFit(out RVMService.RVMStatus rvmds, out RVMService.ParameterResults dr, out double[][] trix, out double[][] expox, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        object[] args = new object[] {si, di};
        object[] stream = null;

        // Count 4 adds expox at index 3, also a jagged double array.
        base.MleFit(4, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults), typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 4 ];
        Array.Copy( stream, margs, 4 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        trix = (double[][])stream[2];
        expox = (double[][])stream[3];
        rvmds = (RVMService.RVMStatus)stream[0];
    }

    public RVMService.RVMStatus MleFit(out RVMService.ParameterResults dr, out double[][] trix, out double[][] expox, RVMService.SegmentData si, RVMService.Parameterization di)
    {
        RVMService.RVMStatus rvmds;
        object[] args = new object[] {si, di};
        object[] stream = null;

        base.MleFit(4, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.ParameterResults), typeof(double[][]), typeof(double[][])};
        MWArray[] margs = new MWArray[ 4 ];
        Array.Copy( stream, margs, 4 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        dr = (RVMService.ParameterResults)stream[1];
        trix = (double[][])stream[2];
        expox = (double[][])stream[3];
        rvmds = (RVMService.RVMStatus)stream[0];
        return rvmds;
    }

    /// <summary>
    /// Sends four inputs, starting with the ParameterResults dr, and reads a status at index 0 and
    /// StandardExhibits at index 1.
    /// </summary>
    public void MleSimulate(out RVMService.RVMStatus rvmds, out RVMService.StandardExhibits se, RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di, RVMService.SimulationOptions bi)
    {
        object[] args = new object[] {dr, si, di, bi};
        object[] stream = null;

        base.MleSimulate(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.StandardExhibits)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        se = (RVMService.StandardExhibits)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
    }

    public RVMService.RVMStatus MleSimulate(out RVMService.StandardExhibits se, RVMService.ParameterResults dr, RVMService.SegmentData si, RVMService.Parameterization di, RVMService.SimulationOptions bi)
    {
        RVMService.RVMStatus rvmds;
        object[] args = new object[] {dr, si, di, bi};
        object[] stream = null;

        base.MleSimulate(2, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.RVMStatus), typeof(RVMService.StandardExhibits)};
        MWArray[] margs = new MWArray[ 2 ];
        Array.Copy( stream, margs, 2 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        se = (RVMService.StandardExhibits)stream[1];
        rvmds = (RVMService.RVMStatus)stream[0];
        return rvmds;
    }

    /// <summary>
    /// Single input and single output; the result is converted to Discounting and returned.
    /// </summary>
    public RVMService.Discounting CalcDiscountFactors(RVMService.SegmentData si)
    {
        RVMService.Discounting di;
        object[] args = new object[] {si};
        object[] stream = null;

        base.CalcDiscountFactors(1, ref stream, args);
        Type [] types = new Type[] { typeof(RVMService.Discounting)};
        MWArray[] margs = new MWArray[ 1 ];
        Array.Copy( stream, margs, 1 );
        stream = MWArray.ConvertToNativeTypes( margs, types );
        di = (RVMService.Discounting)stream[0];
        return di;
    }

    #endregion
}
