// Stand-in for Prism 6's Prism.Events.DataEventArgs<TData> (Prism is not served): event arguments
// that carry one value.
using System;

namespace Prism.Events
{
    public class DataEventArgs<TData> : EventArgs
    {
        public DataEventArgs(TData value)
        {
            Value = value;
        }

        public TData Value { get; }
    }
}
