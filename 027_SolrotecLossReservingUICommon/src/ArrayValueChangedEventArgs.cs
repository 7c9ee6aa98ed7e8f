/*
 * Event data for a changed array value: the adapter, the new value and its X and Y position. Y
 * defaults to zero, so a one-index change can pass X alone.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Common
{
    public class ArrayValueChangedEventArgs : EventArgs
    {
        public ArrayValueChangedEventArgs(ArrayAdapter adapter, Object value, int x, int y=0)
        {
            Adapter = adapter;
            X = x;
            Y = y;
            Value = value;
        }

        public ArrayAdapter Adapter { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public Object Value { get; private set; }
    }

}
