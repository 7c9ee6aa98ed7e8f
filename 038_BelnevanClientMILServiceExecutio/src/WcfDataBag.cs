/*
 * Read-only IDataBag view over the DataHolder array a worker returns, indexed by holder name
 * without regard to case. Typed reads choose a holder field from the requested type. They take the
 * raw Value when its type matches exactly, Sequence or Table for arrays, StrValue for strings and
 * Scalar for other types, converting doubles element by element when needed.
 */
using System;
using System.Collections.Generic;
using Solrotec.LossReserving.ML.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    public class WcfDataBag : IDataBag
    {
        IDictionary<string, DataHolder> parameters;

        public WcfDataBag(DataHolder[] data)
        {
            parameters = LoadParameters(data);
        }

        private IDictionary<string, DataHolder> LoadParameters(DataHolder[] data)
        {
            var dic = new Dictionary<string, DataHolder>(StringComparer.OrdinalIgnoreCase);
            foreach (var holder in data)
            {
                // Duplicate names, with case ignored, keep the last holder.
                dic[holder.Name] = holder;
            }
            return dic;
        }

        string IDataBag.StatusFlag
        {
            get
            {
                return String.Empty;
            }
        }

        string IDataBag.StatusMessage
        {
            get
            {
                return String.Empty;
            }
        }

        Dictionary<string, Dictionary<string, string>> IDataBag.Data
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        string IDataBag.Source
        {
            get
            {
                DataHolder holder;
                if (false == parameters.TryGetValue("xml", out holder))
                {
                    return String.Empty;
                }
                // A missing "xml" entry and a null StrValue both give an empty string.
                return holder.StrValue ?? String.Empty;
            }
        }

        bool IDataBag.IsEmpty
        {
            get
            {
                return parameters.Count==0;
            }
        }

        T IDataBag.GetObject<T>(string key)
        {
            DataHolder holder;
            if (false == parameters.TryGetValue(key, out holder))
            {
                // Unlike TryGetObject, a missing key throws KeyNotFoundException.
                throw new KeyNotFoundException();
            }

            return (T)SelectField(holder, typeof(T));
        }

        private object SelectField(DataHolder holder, Type dataType)
        {
            //no conversion required
            if (holder.Value != null && holder.Value.GetType() == dataType)
            {
                return holder.Value;
            }

            // An element type that is itself an array means a table read from Table; otherwise the
            // value is a sequence read from Sequence.
            if (dataType.IsArray)//is sequence or table
            {
                var elementType = dataType.GetElementType();
                if (elementType.IsArray)//is Array2 (table)
                {
                    return Convert(holder.Table, elementType);
                }

                //sequence
                return Convert(holder.Sequence, elementType);
            }

            // Strings come from StrValue without conversion; every other non-array type is
            // produced from Scalar by Convert.ChangeType, which throws if the conversion is not
            // possible.
            if (Type.GetTypeCode(dataType) == TypeCode.String)
            {
                return holder.StrValue;
            }

            //scalar convert
            return System.Convert.ChangeType(holder.Scalar, dataType);
        }

        private object Convert(double[] sequence, Type elementType)
        {
            if (Type.GetTypeCode(elementType) == TypeCode.Double)
            {
                // For double elements the holder's own array is returned, not a copy.
                return sequence;
            }

            // Other element types convert each double; ChangeType rounds to the nearest value, so
            // {1.6, 2.0} requested as int[] becomes {2, 2}.
            var arr = Array.CreateInstance(elementType, sequence.Length);
            for (int i = 0; i < sequence.Length; i++)
            {
                arr.SetValue(System.Convert.ChangeType(sequence[i], elementType), i);
            }
            return arr;
        }

        private object Convert(double[][] table, Type arrayType)
        {
            // arrayType is the row type, for example int[] when int[][] was requested; each row
            // goes through the sequence conversion.
            var elementType = arrayType.GetElementType();
            if (Type.GetTypeCode(elementType) == TypeCode.Double)
            {
                return table;
            }

            //convert to double[][][], or double[][][][]
            var arr = Array.CreateInstance(arrayType, table.Length);
            for (int i = 0; i < table.Length; i++)
            {
                arr.SetValue(Convert(table[i], elementType), i);
            }
            return arr;
        }

        bool IDataBag.TryGetObject<T>(string key, out T data)
        {
            DataHolder holder;
            if (false == parameters.TryGetValue(key, out holder))
            {
                data = default(T);
                return false;
            }

            // A missing key returns false, but a failed conversion still throws.
            data = (T)SelectField(holder, typeof(T));
            return true;
        }

        public void AddObject<T>(string key, T val)
        {
            // The bag is read-only; adding always throws.
            throw new NotSupportedException();
        }
    }
}
