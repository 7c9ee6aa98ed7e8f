/*
 * Maps a request to the delegate that runs it against its parameters, response and progress sink.
 */
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.Services;
using System;

namespace Solrotec.LossReserving.ML.Worker
{
    interface IOperationRouter
    {
        Action<IDataBag, IResponse, IProgress<int>> GetHandler(IRequest req);
    }
}
