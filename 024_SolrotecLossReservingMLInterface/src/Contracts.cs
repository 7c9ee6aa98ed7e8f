/*
 * Declares the WCF data contracts and service contract through which a worker obtains operation
 * requests and reports progress, results and errors. A Request carries named DataHolder inputs,
 * and the worker answers it by its id through UpdateStatus, Complete or Fail.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Solrotec.LossReserving.ML.Interface
{
    /// <summary>
    /// The DataContractSerializer accepts these types in the object-typed Value member; a runtime
    /// type that is neither listed nor already known to the serializer fails to serialize.
    /// </summary>
    [System.Runtime.Serialization.KnownType(typeof(RVMService.SegmentData))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.ParameterResults))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.Parameterization))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.SimulationOptions))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.StandardExhibits))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.BasePlotData))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.NormPlotData))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.BoxPlotData))]
    [System.Runtime.Serialization.KnownType(typeof(RVMService.HeaderDates))]
    [DataContract]
    public class DataHolder
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Scalar { get; set; }

        [DataMember]
        public double[] Sequence { get; set; }

        /// <summary>
        /// Jagged array, so rows may differ in length.
        /// </summary>
        [DataMember]
        public double[][] Table { get; set; }

        [DataMember]
        public string StrValue { get; set; }

        [DataMember]
        public object Value { get; set; }
    }

    /// <summary>
    /// One operation the worker is asked to run: the id its answers carry, the operation's name and
    /// its input values.
    /// </summary>
    [DataContract]
    public class Request
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Operation { get; set; }

        [DataMember]
        public DataHolder[] Data { get; set; }
    }

    [ServiceContract]
    public interface IWcfOperationRequestSource
    {
        /// <summary>
        /// The returned Request's Id is the value later passed as id to UpdateStatus, Complete and
        /// Fail.
        /// </summary>
        [OperationContract]
        Request GetOperationRequest();

        /// <summary>
        /// The contract itself sets no range on percent.
        /// </summary>
        [OperationContract]
        void UpdateStatus(string id, int percent, string status);

        [OperationContract]
        void Complete(string id, DataHolder[] result);

        [OperationContract]
        void Fail(string id, string error);

        [OperationContract]
        void UpdateWorkerStatus(int status, string version);
    }
}
