/*
 * Mutable status record for one execution, keyed by render engine id, holding a status value, its
 * message and a local-service flag; IsLocal defaults to false when omitted.
 */
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
    public class InternalStatus{
    	#region constructors
        public InternalStatus(string RID, ModelStatusType theStatus, string theStatusMessage, bool IsLocal = false)
        {
            RenderEngineID = RID;
            Status = theStatus;
            StatusMessage = theStatusMessage;
            IsLocalService = IsLocal;
        }
    	#endregion

        #region properties
        public string RenderEngineID {get;set;}
        public bool IsLocalService {get;set;}
        public ModelStatusType Status{get;set;}
        public string StatusMessage { get; set; }
        #endregion
    }
}
