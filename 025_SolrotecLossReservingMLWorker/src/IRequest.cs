/*
 * A unit of work: id, operation name, input, a response to fill, and calls that report progress,
 * completion or failure to its source.
 */
using System;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.Services;

namespace Solrotec.LossReserving.ML.Worker
{
    interface IRequest
    {
        string Id { get; }
        string Operation { get; }

        IDataBag Parameters { get; }
        IResponse Response { get; }
        IProgress<int> Progress { get; }

        void ReportProgress(int percent, string status);
        void Complete();
        void Fail(string error);
    }
}
