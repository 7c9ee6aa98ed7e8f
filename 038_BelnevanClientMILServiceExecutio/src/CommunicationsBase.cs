/*
 * Abstract base for service runners: holds the job's ServiceEventData and declares how a job is
 * started and cancelled.
 */
namespace Belnevan.Client.MIL.ServiceExecutionLayer {
    public abstract class CommunicationsBase {

        public ServiceEventData ServiceData { get; set; }
        public abstract bool ExecuteService();

        public abstract bool CancelService();
    }
}
