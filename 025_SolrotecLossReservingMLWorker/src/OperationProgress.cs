/*
 * Progress sink that only keeps the last reported value, synchronously, with no callback or event.
 */
using System;

namespace Solrotec.LossReserving.ML.Worker
{
    class OperationProgress<T> : IProgress<T>
    {
        private T current;

        public void Report(T value)
        {
            current = value;
        }

        public T Current => current;
    }
}
