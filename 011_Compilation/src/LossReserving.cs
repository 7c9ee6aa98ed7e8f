using System;
using System.Reflection;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace Compilation
{
  /// <summary>
  /// The LossReserving class provides a CLS compliant, MWArray interface to the M-functions
  /// contained in the files:
  /// <newpara></newpara>
  /// mergingpredictions.m
  /// </summary>
  /// <remarks>
  /// @Version: 1.0.0.0
  /// </remarks>
  public class LossReserving : IDisposable
  {
    #region Constructors

    /// <summary internal= "true">
    /// The static constructor instantiates and initializes the MATLAB Compiler Runtime
    /// instance.
    /// </summary>
    static LossReserving()
    {
      // The runtime is started once per AppDomain, before any instance exists, and all instances
      // share it. Failures are stored in ex_ instead of being thrown. An exception escaping a
      // static constructor would surface as a TypeInitializationException on first use of the
      // type, while a stored one is rethrown by each constructor call with the cause attached.
      if (MWMCR.MCRAppInitialized)
      {
        // Every step below is inside this try: finding the assembly, trimming the path, reading
        // resources and starting MWMCR. A failure in any of them leaves mcr null and sets ex_, so
        // mcr is null exactly when ex_ is set.
        try
        {
          // The executing assembly is this library, not the caller, so the path and resources
          // below belong to this DLL.
          Assembly assembly= Assembly.GetExecutingAssembly();

          // Location is the full path of the loaded DLL, file name included; only the directory
          // part is kept below.
          string ctfFilePath= assembly.Location;

          // The forward slash is tried first and the backslash only as a fallback. A path holding
          // both is cut at the last forward slash, even when a backslash comes after it.
          int lastDelimiter= ctfFilePath.LastIndexOf(@"/");

          // -1 means the path has no forward slash at all, the usual case for a Windows path.
          if (lastDelimiter == -1)
          {
            // If neither separator is found, lastDelimiter stays -1. Remove below then throws
            // ArgumentOutOfRangeException, and the catch turns it into ex_.
            lastDelimiter= ctfFilePath.LastIndexOf(@"\");
          }

          // Drops the last separator and everything after it, leaving the directory with no
          // trailing separator. Example: in "C:\app\bin\Compilation.dll" (26 chars) the last
          // backslash is at index 10, so Remove(10, 16) leaves "C:\app\bin".
          ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));

          // The test below is a substring match, so any manifest resource whose full name contains
          // this text qualifies, whatever namespace prefix it carries.
          string resourceName= "Compilation.ctf";

          // This stays null when no resource matches, and MWMCR then receives null for the
          // embedded stream.
          Stream embeddedCtfStream= null;

          // The loop takes the first matching name in the order GetManifestResourceNames returns
          // them.
          string[] resources= assembly.GetManifestResourceNames();
          foreach (string resource in resources)
          {
              // String.Contains is ordinal and case sensitive, so a resource whose name differs
              // only in letter case is not matched.
              if (resource.Contains(resourceName))
              {
                  // This code never closes the stream; it is handed to MWMCR still open.
                  embeddedCtfStream= assembly.GetManifestResourceStream(resource);
                  // Stopping at the first match keeps a later resource with a similar name from
                  // replacing it.
                  break;
              }
          }

          // The directory and the embedded stream are the only values computed here; the other two
          // arguments are fixed. Assigning the static field makes this one runtime serve every
          // LossReserving object and every method below.
          mcr= new MWMCR("",
                         ctfFilePath, embeddedCtfStream, true);
        }
        catch(Exception ex)
        {
          // The failure is wrapped, not replaced, so the original exception stays reachable
          // through InnerException.
          ex_= new Exception("MWArray assembly failed to be initialized", ex);
        }
      }
      else
      {
        // This branch runs when the application-level MATLAB runtime is not initialized. No MWMCR
        // is created and mcr stays null; this exception has no inner exception.
        ex_= new ApplicationException("MWArray assembly could not be initialized");
      }
    }

    /// <summary>
    /// Constructs a new instance of the LossReserving class.
    /// </summary>
    public LossReserving()
    {
      // Construction succeeds only when the static constructor stored no error. That guarantees
      // mcr is non-null for every instance method below.
      if(ex_ != null)
      {
        // Every failed construction throws the same stored exception object. Each throw resets its
        // stack trace to this point, while InnerException, when present, keeps the original
        // failure.
        throw ex_;
      }
    }

    #endregion //Constructors

    #region Finalize

    /// <summary internal= "true">
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~LossReserving()
    {
      // This runs on the finalizer thread with disposing false and changes only the disposed flag.
      Dispose(false);
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      // Marks only this instance as disposed. The shared static mcr is left alone, so other
      // instances, and ones created later, keep using the same runtime.
      Dispose(true);
      // Keeps the finalizer from running again for an object already disposed.
      GC.SuppressFinalize(this);
    }

    /// <summary internal= "true">
    /// Internal dispose function
    /// </summary>
    /// <param name="disposing">Whether being disposed or not</param>
    protected virtual void Dispose(bool disposing)
    {
      // Repeated calls are harmless: the flag flips once and later calls do nothing.
      if (! disposed)
      {
        // The methods below never read this flag, so a disposed instance still forwards calls to
        // the shared runtime.
        disposed= true;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the Aggregation M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray Aggregation()
    {
      // Calls the M-function with no inputs and returns only the first output. The name string
      // must match the M-function name exactly, letter case included, because MATLAB function
      // lookup is case sensitive.
      return mcr.EvaluateFunction("Aggregation", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the Aggregation M-function.
    /// </summary>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray Aggregation(MWArray xmlIn)
    {
      // xmlIn is the first and only input, and only the first output comes back; any further
      // outputs are not requested.
      return mcr.EvaluateFunction("Aggregation", xmlIn);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the Aggregation M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] Aggregation(int numArgsOut)
    {
      // A plain int argument binds here rather than to Aggregation(MWArray), because int is an
      // exact match. Numeric data meant as input must therefore be wrapped in an MWArray first.
      // This rule holds for every numArgsOut overload below. The returned array has numArgsOut
      // elements.
      return mcr.EvaluateFunction(numArgsOut, "Aggregation", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the Aggregation M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] Aggregation(int numArgsOut, MWArray xmlIn)
    {
      // Asks for numArgsOut outputs with xmlIn as the single input. MATLAB reports an error when
      // more outputs are requested than the function returns.
      return mcr.EvaluateFunction(numArgsOut, "Aggregation", xmlIn);
    }



    /// <summary>
    /// Provides an interface for the Aggregation function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// Aggregation method reads the xml input and copies the result to the output
    /// Explanation.
    ///     Method: [output] = Aggregation(xmlIn)
    /// Explanation
    /// 	   This code aggregates claims reserve estimates incurred across
    /// 	   individual lines of business. If Lines of Business have three 
    /// 	   sub-lines:
    /// 	   [a, b, c], then the total LoB should equal a + b + c. This is 
    /// 	   highly aggregated. It works from the bottom up.
    /// 
    /// 
    /// Input
    /// 	   xmlIn: (containing the following...) 
    /// 	       Report.Input.literature.html;....xlink;....doi,
    /// 	       Report.Input.dataset.valuationDate,
    /// 	       Report.Input.lineOfBussiness.name,
    /// 	       Report.Input.lineOfBussiness.data[tabbed number],
    /// 	       Report.Input.lineOfBussiness.mixture,
    /// 	       Report.Input.simulationSettings.dependence,
    /// 	       Report.Input.simulationSettings.copula[gaussian,  
    /// 	            t-student, or clayton ],
    /// 	       Report.Input.simulationSettings.rho (value between -1 & 1),
    /// 	       Report.Input.simulationSettings.n (a number), and
    /// 	       Report.Input.simulationSettings.degreesOfFreedom (a number).
    ///        
    /// Output:
    ///        [output]:(xml containing)
    ///            Report.Output.lineOfBussiness.name,
    ///            Report.Output.lineOfBussiness.aggregateData[tabbed number],
    ///            Report.Output.simulationResults.data[tabbed number])
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> CLS version of xml containing output data</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void Aggregation(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn gives the inputs in positional order, the same order the named overloads use.
      // argsOut receives the outputs by reference and holds numArgsOut entries.
      mcr.EvaluateFunction("Aggregation", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the combine M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray combine()
    {
      // The zero-input call leaves any handling of the missing report to the M-function; nothing
      // is checked on this side.
      return mcr.EvaluateFunction("combine", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the combine M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray combine(MWArray Report_in1)
    {
      // Report_in1 is the report whose model results are merged; one output is requested.
      return mcr.EvaluateFunction("combine", Report_in1);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the combine M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] combine(int numArgsOut)
    {
      // An int passed here is an output count, not data. Report data has to go through the MWArray
      // overloads.
      return mcr.EvaluateFunction(numArgsOut, "combine", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the combine M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] combine(int numArgsOut, MWArray Report_in1)
    {
      // Report_in1 is the single positional input; the array length equals numArgsOut.
      return mcr.EvaluateFunction(numArgsOut, "combine", Report_in1);
    }



    /// <summary>
    /// Provides an interface for the combine function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// combine method reads the xml input and copies/weighs the result to the
    /// output Explanation.
    ///     Method: [xmlOut] = combine(xmlIn);
    /// Explanation
    /// 	   This code creates a merges results from different reserving
    /// 	   models. This method contains essential methods to process each
    /// 	   section of the input xml.
    /// 
    /// 
    /// 
    /// Input
    /// 	   xmlIn: contains the xml description/format of each segment that
    /// 	   should be processed prior to executing death charts.
    ///        
    /// 	   Report.Input.lineOfBusiness.weights,
    /// 	   Report.Input.lineOfBusiness.aggregateData,
    /// 	   Report.Input.lineOfBusiness.predictionModel,
    /// 	   Report.Output.lineOfBusiness.crossWalkingTable,
    /// 	   Report.Input.artwork.mainTitle,
    ///        
    ///        Report.Input.simulationSettings.n,
    /// 	   Report.Output.lineOfBusiness.sampleStatistics.colnames col1,
    /// 	   Report.Output.lineOfBusiness.sampleStatistics.colnames col2,
    /// 	   Report.Output.lineOfBusiness.sampleStatistics.mean,
    /// 	   Report.Output.lineOfBusiness.sampleStatistics.median,
    /// 	   Report.Output.lineOfBusiness.sampleStatistics.std,
    /// 
    /// 	   Report.Input.simulationSettings.discountSeed[seed1 seed2] random 
    /// 	   seeds,
    /// 	   Report.Input.yieldCurve.tabbed number, and
    /// 	   Report.Input.artwork.tabbed number.
    /// 
    /// Output:
    /// 	   Nothing/Undetermined
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Undetermined</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void combine(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn[0], if present, plays the part of Report_in1 in the overloads above.
      mcr.EvaluateFunction("combine", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the computeoutput M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray computeoutput()
    {
      // No report is passed, so the M-function runs with no inputs at all.
      return mcr.EvaluateFunction("computeoutput", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the computeoutput M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray computeoutput(MWArray Report_in1)
    {
      // Report_in1 is passed through unchanged as the only input; the first output is returned.
      return mcr.EvaluateFunction("computeoutput", Report_in1);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the computeoutput M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] computeoutput(int numArgsOut)
    {
      // Same output-count rule as the other numArgsOut overloads; no input is passed.
      return mcr.EvaluateFunction(numArgsOut, "computeoutput", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the computeoutput M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] computeoutput(int numArgsOut, MWArray Report_in1)
    {
      // Report_in1 is the only input; the outputs come back in the order the M-function defines
      // them.
      return mcr.EvaluateFunction(numArgsOut, "computeoutput", Report_in1);
    }



    /// <summary>
    /// Provides an interface for the computeoutput function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// computeoutput method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [output] = writeoutputxml(xmlIn)
    /// 
    /// 
    /// Explanation
    /// 	   This code creates
    /// 	Report.Input.computationTable Report.Input.computationTable.
    /// 
    /// 
    /// Input
    /// 	   Report.Input.computationTable
    /// 
    /// 
    /// Output:
    /// 	   Report.Input.computationTable Report.Input.computationTable like a
    /// 	   death
    /// 	   chart for many lines of business aka an excel type to help us 
    /// 	   understand what is going on, in effect that a visualization to 
    /// 	   facilitate the production of knolwedge...
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> A computation table showing aggregation changes</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void computeoutput(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // The inputs in argsIn are positional; only one is meaningful here, matching Report_in1.
      mcr.EvaluateFunction("computeoutput", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray GetComboData()
    {
      // Called without a report or file name, the M-function gets no inputs.
      return mcr.EvaluateFunction("GetComboData", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray GetComboData(MWArray Report_in1)
    {
      // Only the report is passed. filename and calcNumber are left out of the call entirely, not
      // sent as empty arrays.
      return mcr.EvaluateFunction("GetComboData", Report_in1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="filename">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray GetComboData(MWArray Report_in1, MWArray filename)
    {
      // The inputs are positional: the report first, then the file name.
      return mcr.EvaluateFunction("GetComboData", Report_in1, filename);
    }


    /// <summary>
    /// Provides a single output, 3-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="filename">Input argument #2</param>
    /// <param name="calcNumber">Input argument #3</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray GetComboData(MWArray Report_in1, MWArray filename, MWArray calcNumber)
    {
      // calcNumber can only be given together with filename, since no overload skips the middle
      // argument. All three go in this fixed order.
      return mcr.EvaluateFunction("GetComboData", Report_in1, filename, calcNumber);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the GetComboData M-function without
    /// requiring the caller to specify a size for the return array.  The
    /// sizes of the arrays returned from the M-function are determined
    /// at run time by MATLAB dynamically.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. Compiler generates functions with
    /// variable number of input and putput arguments. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] GetComboData(int numArgsOut)
    {
      // Zero inputs; numArgsOut sets the length of the returned array.
      return mcr.EvaluateFunction(numArgsOut, "GetComboData", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] GetComboData(int numArgsOut, MWArray Report_in1)
    {
      // The report is the only input; the other two are left out, as in the single-output form.
      return mcr.EvaluateFunction(numArgsOut, "GetComboData", Report_in1);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="filename">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] GetComboData(int numArgsOut, MWArray Report_in1, MWArray filename)
    {
      // Report first, then file name, with numArgsOut outputs requested.
      return mcr.EvaluateFunction(numArgsOut, "GetComboData", Report_in1, filename);
    }


    /// <summary>
    /// Provides the standard 3-input MWArray interface to the GetComboData M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="filename">Input argument #2</param>
    /// <param name="calcNumber">Input argument #3</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] GetComboData(int numArgsOut, MWArray Report_in1, MWArray filename, 
                                  MWArray calcNumber)
    {
      // The full positional list is report, file name, calcNumber.
      return mcr.EvaluateFunction(numArgsOut, "GetComboData", Report_in1, filename, calcNumber);
    }



    /// <summary>
    /// Provides an interface for the GetComboData function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// GetComboData method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [output] = GetComboData(Report_in) 
    /// 
    /// 
    /// Explanation
    /// 	   This code reads Report.Output.input.aggregateData and
    /// 	   Report.Output.input.simulationData from csv files created in Excel
    /// 	   in 'combined' format. Combined format: all column rows have the
    /// 	   same number of elements per line. Also, all results are of a 
    /// 	   consistent type such that an implicit loss/reserve sample is 
    /// 	   sufficient to understand the problem.
    /// 
    /// 
    /// Input
    /// 	   report
    /// 
    /// Output:
    /// 	   Report.Output.input.aggregateData Report.Output.input.simulationData
    /// 	   Report.Output
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Computation Table</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void GetComboData(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn must follow the same order, report, file name, calcNumber, and may stop early to
      // leave out trailing inputs.
      mcr.EvaluateFunction("GetComboData", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the initializestructfromxml M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray initializestructfromxml()
    {
      // No XML is passed, so the M-function receives no inputs.
      return mcr.EvaluateFunction("initializestructfromxml", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the initializestructfromxml M-function.
    /// </summary>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray initializestructfromxml(MWArray xmlIn)
    {
      // xmlIn is the sole input, and the first output is the structure built from it.
      return mcr.EvaluateFunction("initializestructfromxml", xmlIn);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the initializestructfromxml M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] initializestructfromxml(int numArgsOut)
    {
      // Output count only; no input reaches the M-function.
      return mcr.EvaluateFunction(numArgsOut, "initializestructfromxml", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the initializestructfromxml M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] initializestructfromxml(int numArgsOut, MWArray xmlIn)
    {
      // xmlIn is the single input; numArgsOut outputs are returned.
      return mcr.EvaluateFunction(numArgsOut, "initializestructfromxml", xmlIn);
    }



    /// <summary>
    /// Provides an interface for the initializestructfromxml function in
    /// which the input and output arguments are specified as an array of
    /// MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// initializestructfromxml method reads the xml input and copies the result to
    /// the output Explanation.
    ///     Method: [output] = initializestructfromxml(xmlIn) 
    /// 
    /// 
    /// Explanation
    /// 	   This code creates Report.Input.Artwork.data.
    /// 
    /// 
    /// Input
    /// 	   (containing the following...) 
    /// 	   Report.Input.lineOfBussiness.name, and 
    /// 	   Report.Input.lineOfBussiness.data[tabbed number]
    /// 
    /// Output:
    /// 	   Report.Input.Artwork.data
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> CLS version of xml containing output data</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void initializestructfromxml(int numArgsOut, ref MWArray[] argsOut, 
                                        MWArray[] argsIn)
    {
      // argsIn[0] corresponds to xmlIn.
      mcr.EvaluateFunction("initializestructfromxml", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessDiscount()
    {
      // With no report, the M-function is called with no inputs.
      return mcr.EvaluateFunction("ProcessDiscount", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessDiscount(MWArray Report_in1)
    {
      // The report is passed without calcNumber, so the second input is absent from the call.
      return mcr.EvaluateFunction("ProcessDiscount", Report_in1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessDiscount(MWArray Report_in1, MWArray calcNumber)
    {
      // The report comes first and calcNumber second. ProcessHorizon, ProcessSample and ProcessSum
      // take the same pair in the same order.
      return mcr.EvaluateFunction("ProcessDiscount", Report_in1, calcNumber);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessDiscount(int numArgsOut)
    {
      // Output count only; zero inputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessDiscount", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessDiscount(int numArgsOut, MWArray Report_in1)
    {
      // Report only, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessDiscount", Report_in1);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the ProcessDiscount M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessDiscount(int numArgsOut, MWArray Report_in1, MWArray calcNumber)
    {
      // Report then calcNumber, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessDiscount", Report_in1, calcNumber);
    }



    /// <summary>
    /// Provides an interface for the ProcessDiscount function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// ProcessDiscount method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [xmlOut] = initializestructfromxml(xmlIn) 
    /// 
    /// 
    /// Explanation
    /// 	   This code creates Report.Input.
    /// 
    /// 
    /// Input
    /// 	   (containing the following...) 
    /// 	   Report.Input.lineOfBussiness.name, and 
    /// 
    /// 
    /// Output:
    /// 	   Report.Input
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> None Aggregation/Prediction Model/Sampling</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void ProcessDiscount(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn follows the report, calcNumber order.
      mcr.EvaluateFunction("ProcessDiscount", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessHorizon()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("ProcessHorizon", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessHorizon(MWArray Report_in1)
    {
      // The report alone; calcNumber is left out.
      return mcr.EvaluateFunction("ProcessHorizon", Report_in1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessHorizon(MWArray Report_in1, MWArray calcNumber)
    {
      // Positional pair: report, then calcNumber.
      return mcr.EvaluateFunction("ProcessHorizon", Report_in1, calcNumber);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessHorizon(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "ProcessHorizon", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessHorizon(int numArgsOut, MWArray Report_in1)
    {
      // Report only, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessHorizon", Report_in1);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the ProcessHorizon M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessHorizon(int numArgsOut, MWArray Report_in1, MWArray calcNumber)
    {
      // Report then calcNumber, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessHorizon", Report_in1, calcNumber);
    }



    /// <summary>
    /// Provides an interface for the ProcessHorizon function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// ProcessHorizon method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [xmlOut] = initializestructfromxml(xmlIn) 
    /// 
    /// 
    /// Explanation
    /// 	   This code creates Report.Input.
    /// 
    /// 
    /// Input
    /// 	   (containing the following...) 
    /// 	   Report.Input.lineOfBussiness.name, and 
    /// 
    /// 
    /// Output:
    /// 	   Report.Input
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> None Aggregation/Prediction Model/Sampling</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void ProcessHorizon(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn follows the report, calcNumber order.
      mcr.EvaluateFunction("ProcessHorizon", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSample()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("ProcessSample", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSample(MWArray Report_in1)
    {
      // The report alone; calcNumber is left out.
      return mcr.EvaluateFunction("ProcessSample", Report_in1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSample(MWArray Report_in1, MWArray calcNumber)
    {
      // Positional pair: report, then calcNumber.
      return mcr.EvaluateFunction("ProcessSample", Report_in1, calcNumber);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSample(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSample", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSample(int numArgsOut, MWArray Report_in1)
    {
      // Report only, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSample", Report_in1);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the ProcessSample M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSample(int numArgsOut, MWArray Report_in1, MWArray calcNumber)
    {
      // Report then calcNumber, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSample", Report_in1, calcNumber);
    }



    /// <summary>
    /// Provides an interface for the ProcessSample function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// ProcessSample method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [xmlOut] = ProcessSample(xmlIn) 
    /// 
    /// 
    /// Explanation
    /// 	   This code creates Report.Input.
    /// 
    /// 
    /// Input
    /// 	   (containing the following...) 
    /// 	   Report.Input.lineOfBussiness.name, and 
    /// 
    /// 
    /// Output:
    /// 	   Report
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Method: [omiitted for various reasons]</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void ProcessSample(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn follows the report, calcNumber order.
      mcr.EvaluateFunction("ProcessSample", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSum()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("ProcessSum", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSum(MWArray Report_in1)
    {
      // The report alone; calcNumber is left out.
      return mcr.EvaluateFunction("ProcessSum", Report_in1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray ProcessSum(MWArray Report_in1, MWArray calcNumber)
    {
      // Positional pair: report, then calcNumber.
      return mcr.EvaluateFunction("ProcessSum", Report_in1, calcNumber);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSum(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSum", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSum(int numArgsOut, MWArray Report_in1)
    {
      // Report only, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSum", Report_in1);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the ProcessSum M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report_in1">Input argument #1</param>
    /// <param name="calcNumber">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] ProcessSum(int numArgsOut, MWArray Report_in1, MWArray calcNumber)
    {
      // Report then calcNumber, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "ProcessSum", Report_in1, calcNumber);
    }



    /// <summary>
    /// Provides an interface for the ProcessSum function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// ProcessSum method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [xmlOut] = initializestructfromxml(xmlIn) 
    /// 
    /// 
    /// Explanation
    /// 	   This code creates Report.Input.
    /// 
    /// 
    /// Input
    /// 	   (containing the following...) 
    /// 	   Report.Input.lineOfBussiness.name, and
    /// 	   Report.Input.lineOfBussiness.data[tabbed number]
    ///        
    /// 
    /// Output:
    /// 	   Report.Input.Artwork.data
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> OUTPUT</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void ProcessSum(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn follows the report, calcNumber order.
      mcr.EvaluateFunction("ProcessSum", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the text2struct M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray text2struct()
    {
      // Zero inputs; no text is given to convert.
      return mcr.EvaluateFunction("text2struct", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the text2struct M-function.
    /// </summary>
    /// <param name="textData">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray text2struct(MWArray textData)
    {
      // textData is the only input, and the first output is the resulting structure.
      return mcr.EvaluateFunction("text2struct", textData);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the text2struct M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] text2struct(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "text2struct", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the text2struct M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="textData">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] text2struct(int numArgsOut, MWArray textData)
    {
      // textData alone, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "text2struct", textData);
    }



    /// <summary>
    /// Provides an interface for the text2struct function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// text2struct method reads the xml input and copies the result to the output
    /// Explanation.
    /// This method reads the min/max/initial values and data types from an
    /// excel file. This code is taken from my loss portfolio reserving
    /// tool.
    ///     Method: [output] = Aggregation(xmlIn)
    /// 
    /// 
    /// Explanation
    /// 	   This code converts data of this type:
    /// 		min[tab number]max[tab number]initial[tab number]type[tab 
    /// 		number]
    /// 
    /// 
    /// Input
    /// 	   xmlIn: (
    /// 	   [tab number]min[tab number]max[tab number]initial[tab 
    /// 	   number]type[tab number]min[tab number]max[tab 
    /// 	   number]initial[.....[repeats with mins maxs and initial values]...]
    /// 	   with ' 'type[single quotes specifying a date: ex. 'float32']...)
    /// 
    /// 
    /// 
    /// Output:
    /// 	   Report.Input (structure containing the following...) loosely 
    /// 	   Report.Input.lineOfBussiness.name, and 
    /// 	   Report.Input.lineOfBussiness.data[tabbed number]
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Structure containing XML data</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void text2struct(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn[0] corresponds to textData.
      mcr.EvaluateFunction("text2struct", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the validateinputs M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray validateinputs()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("validateinputs", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the validateinputs M-function.
    /// </summary>
    /// <param name="Report">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray validateinputs(MWArray Report)
    {
      // Report is the only input.
      return mcr.EvaluateFunction("validateinputs", Report);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the validateinputs M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] validateinputs(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "validateinputs", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the validateinputs M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] validateinputs(int numArgsOut, MWArray Report)
    {
      // Report alone, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "validateinputs", Report);
    }



    /// <summary>
    /// Provides an interface for the validateinputs function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// validateinputs method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [output] = Aggregation(xmlIn)
    /// Explanation
    /// 	   This code gets methods gets a few variables into matlab for making
    /// 	   reports.
    /// 
    /// 
    /// Input
    /// 	   xmlIn: (containing the following...) 
    /// 	       Report.Input.literature.html;....xlink;....doi,
    /// 	       Report.Input.dataset.valuationDate,
    /// 	       Report.Input.lineOfBussiness.name,
    /// 	       Report.Input.lineOfBussiness.data[tabbed number],
    /// 	       Report.Input.lineOfBussiness.mixture,
    /// 	       Report.Input.simulationSettings.dependence,
    /// 	       Report.Input.simulationSettings.copula[gaussian,  
    /// 	            t-student, or clayton ],
    /// 	       Report.Input.simulationSettings.rho (value between -1 & 1),
    /// 	       Report.Input.simulationSettings.n (a number), and
    /// 	       Report.Input.simulationSettings.degreesOfFreedom (a number).
    ///        
    /// Output:
    ///        [output]:(is undefined)
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Undefined</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void validateinputs(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn[0] corresponds to Report.
      mcr.EvaluateFunction("validateinputs", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the validatexml M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray validatexml()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("validatexml", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the validatexml M-function.
    /// </summary>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray validatexml(MWArray xmlIn)
    {
      // xmlIn is the only input.
      return mcr.EvaluateFunction("validatexml", xmlIn);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the validatexml M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] validatexml(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "validatexml", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the validatexml M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="xmlIn">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] validatexml(int numArgsOut, MWArray xmlIn)
    {
      // xmlIn alone, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "validatexml", xmlIn);
    }



    /// <summary>
    /// Provides an interface for the validatexml function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// validatexml method reads the xml input and copies the result to the output
    /// Explanation.
    ///     Method: [output] = Aggregation(xmlIn)
    /// Explanation
    /// 	   This code validates method further for a loss reserving problem,
    /// 	   such that the data is ready for calculation. This method is the
    /// 	   lowest level to further buildout into essential methods. It checks
    /// 	   to insure that the correct data has been entered into the system.
    /// 
    /// 
    /// Input
    /// 	   xmlIn: (containing the following...) 
    /// 	       Report.Input.literature.html;....xlink;....doi,
    /// 	       Report.Input.dataset.valuationDate,
    /// 	       Report.Input.lineOfBussiness.name,
    /// 	       Report.Input.lineOfBussiness.data[tabbed number],
    /// 	       Report.Input.lineOfBussiness.mixture,
    /// 	       Report.Input.simulationSettings.dependence,
    /// 	       Report.Input.simulationSettings.copula[gaussian,  
    /// 	            t-student, or clayton ],
    /// 	       Report.Input.simulationSettings.rho (value between -1 & 1),
    /// 	       Report.Input.simulationSettings.n (a number), and
    /// 	       Report.Input.simulationSettings.degreesOfFreedom (a number).
    ///        
    /// Output:
    ///        [output]:(variable1 * variable2)
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> CLS version of xml containing output data</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void validatexml(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn[0] corresponds to xmlIn.
      mcr.EvaluateFunction("validatexml", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the writeoutputxml M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray writeoutputxml()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("writeoutputxml", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the writeoutputxml M-function.
    /// </summary>
    /// <param name="Report">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray writeoutputxml(MWArray Report)
    {
      // Report is the only input; the first output is returned even where the M-function's
      // documented result is empty.
      return mcr.EvaluateFunction("writeoutputxml", Report);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the writeoutputxml M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the M-function for use with
    /// automatic code generation and with MATLAB Builder NE.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] writeoutputxml(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "writeoutputxml", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the writeoutputxml M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="Report">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] writeoutputxml(int numArgsOut, MWArray Report)
    {
      // Report alone, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "writeoutputxml", Report);
    }



    /// <summary>
    /// Provides an interface for the writeoutputxml function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// writeoutputxml method reads the xml input and copies the result to the
    /// output Explanation.
    ///     Method: [output] = Aggregation(xmlIn)  
    /// 
    /// 
    /// Output:
    /// 	   Nothing
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> Undetermined</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void writeoutputxml(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn[0] corresponds to Report.
      mcr.EvaluateFunction("writeoutputxml", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray getcsvvalues()
    {
      // Zero inputs, one output.
      return mcr.EvaluateFunction("getcsvvalues", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <param name="filename">Input argument #1</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray getcsvvalues(MWArray filename)
    {
      // Only the file name is passed; cols is left out of the call.
      return mcr.EvaluateFunction("getcsvvalues", filename);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <param name="filename">Input argument #1</param>
    /// <param name="cols">Input argument #2</param>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray getcsvvalues(MWArray filename, MWArray cols)
    {
      // The file name comes first and cols second, in this fixed order.
      return mcr.EvaluateFunction("getcsvvalues", filename, cols);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the getcsvvalues M-function without
    /// requiring the caller to specify a size for the return array.  The
    /// sizes of the arrays returned from the M-function are determined
    /// at run time by MATLAB dynamically.
    /// Many users will not need to use this function; it is
    /// provided for advanced users. Compiler generates functions with
    /// variable number of input and putput arguments. </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] getcsvvalues(int numArgsOut)
    {
      // Output count only.
      return mcr.EvaluateFunction(numArgsOut, "getcsvvalues", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="filename">Input argument #1</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] getcsvvalues(int numArgsOut, MWArray filename)
    {
      // File name only, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "getcsvvalues", filename);
    }


    /// <summary>
    /// Provides the standard 2-input MWArray interface to the getcsvvalues M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="filename">Input argument #1</param>
    /// <param name="cols">Input argument #2</param>
    /// <returns>An array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] getcsvvalues(int numArgsOut, MWArray filename, MWArray cols)
    {
      // File name then cols, with numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "getcsvvalues", filename, cols);
    }



    /// <summary>
    /// Provides an interface for the getcsvvalues function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// This method will allocate and return by reference the output
    /// argument array.<newpara></newpara>
    /// M-documentation as provided by the M-function author follows:
    /// <newpara></newpara>
    /// <para>
    /// getcsvvalues method reads the xml input and copies the result to the output
    /// Explanation.
    /// 	 This method reads the row column structure from a *.csv file. This
    /// 	 method
    /// 	 is operational with whatever csv file. For attempt, read *.csv with
    /// 	 the scheme found in the technical reference. The column number is a
    /// 	 trivial
    /// 	 calculation for the user; however, nonetheless, the information
    /// 	 should  be available.
    /// 
    ///     Method: [output] = getcsvvalues(file, inputtolerance)
    /// 
    /// 
    /// Explanation
    /// 	   This code reads the form [row, column] = size(M) where M is a function
    /// 	   of csvread.
    /// 
    /// 
    /// Input
    /// 	   file
    /// 	   inputtolerance (NOT IMPLEMENTED PROPERLY)
    /// 	   
    /// 
    /// Output:
    /// 	   xandyvalues a set of numbers with row and column labels
    /// </para>
    /// <para>
    /// Class Support for inputs:
    ///    *  char array - string (char class) values enclosed in single quotes.
    /// </para>
    /// <returns> (Values)</returns>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void getcsvvalues(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn follows the file name, cols order and may stop after the file name.
      mcr.EvaluateFunction("getcsvvalues", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// This method will cause a MATLAB figure window to behave like a modal dialog box.
    /// It method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    /// <remarks>
    /// An example of when this method is needed is:
    /// <newpara>
    /// 1) A function in your library creates a figure window that is synchronous, i.e. it
    /// runs under MATLAB's graphics event handling thread. If the function returns to a
    /// caller outside of MATLAB, then the figure window will not behave as expected - any
    /// callbacks set to run when the figure window is created will not run, and in some
    /// cases, the figure window will appear to hang.
    /// </newpara>
    /// <newpara>
    /// 2) Your library has a function called from a native method in a Java program, dll,
    /// or Java Bean; and after calling this function you call the WaitForFiguresToDie
    /// method. This will cause the figure window to behave as if it is a modal dialog box
    /// and will not return until the figure window is closed.
    /// </newpara>
    /// </remarks>
    public void WaitForFiguresToDie()
    {
      // Blocks the calling thread until every figure window belonging to this component is closed.
      // Called from a UI thread, it stalls that thread for the whole time.
      mcr.WaitForFiguresToDie();
    }



    #endregion //Methods

    #region Class Members

    /// <summary>
    /// Shared by all instances and assigned only in the static constructor. It is null exactly when
    /// ex_ is not.
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary>
    /// Holds the startup failure, if any. It is set at most once and never cleared, so a failed
    /// start stays failed for the life of the AppDomain.
    /// </summary>
    private static Exception ex_= null;

    /// <summary>
    /// Per instance, unlike the two static fields above.
    /// </summary>
    private bool disposed= false;

    #endregion //Class Members
  }
}
