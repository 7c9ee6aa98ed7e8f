/*
 * Routes every request to a single handler that passes the operation name as a service name to
 * LocalComm. LocalComm reads the input bag and writes into the response. When ExecuteService
 * returns false, the handler throws an exception carrying the last status message, or "Unknown
 * error" if there are none.
 */
using System;
using System.Linq;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.Services;

namespace Solrotec.LossReserving.ML.Worker
{
    internal class OperationRouter : IOperationRouter
    {
        public Action<IDataBag, IResponse, IProgress<int>> GetHandler(IRequest req)
        {
            void Handle(IDataBag data, IResponse response, IProgress<int> progress)
            {
                Execute(req.Operation, data, response, progress);
            }

            return Handle;
        }

        void Execute(string operation, IDataBag data, IResponse response, IProgress<int> progress)
        {
            var local = new LocalComm
            {
                ServiceName = operation,
                InputXML = data,
                Output = response
            };

            if (!local.ExecuteService())
            {
                throw new ApplicationException(local.StatusMessages.LastOrDefault() ?? "Unknown error");
            }
        }
    }
}
