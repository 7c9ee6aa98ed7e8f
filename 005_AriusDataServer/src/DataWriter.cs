using System;
using System.IO;
using System.Text;

namespace AriusDataServer
{
    /// <summary>
    /// Writes one reply object to the client in the object form of the pipe protocol (004's
    /// Calvovia.StreamHelper reads it): a type byte, then the value in BinaryWriter form
    /// (little-endian, strings with a 7-bit encoded length and UTF-8): 0 null; 1 string; 2 bool;
    /// 3 int32; 4 double; 5 one-dimensional array: int32 length, then each element as an object;
    /// 6 two-dimensional array: int32 rows, int32 columns, then the elements row by row.
    /// </summary>
    internal class DataWriter
    {
        internal const byte NullTag = 0, StringTag = 1, BooleanTag = 2, IntegerTag = 3, DoubleTag = 4, VectorTag = 5, MatrixTag = 6;

        private readonly BinaryWriter _writer;

        public DataWriter(Stream stream)
        {
            this._writer = new BinaryWriter(stream, new UTF8Encoding(), true);
        }

        public void Write(object value)
        {
            this.WriteObject(value);
            this._writer.Flush();
        }

        private void WriteObject(object value)
        {
            var array = value as Array;
            if (value == null)
            {
                this._writer.Write(NullTag);
            }
            else if (value is string)
            {
                this._writer.Write(StringTag);
                this._writer.Write((string)value);
            }
            else if (value is bool)
            {
                this._writer.Write(BooleanTag);
                this._writer.Write((bool)value);
            }
            else if (value is int)
            {
                this._writer.Write(IntegerTag);
                this._writer.Write((int)value);
            }
            else if (value is double)
            {
                this._writer.Write(DoubleTag);
                this._writer.Write((double)value);
            }
            else if (array != null && array.Rank == 1)
            {
                this._writer.Write(VectorTag);
                this._writer.Write(array.Length);
                foreach (var item in array)
                    this.WriteObject(item);
            }
            else if (array != null && array.Rank == 2)
            {
                this._writer.Write(MatrixTag);
                this._writer.Write(array.GetLength(0));
                this._writer.Write(array.GetLength(1));
                for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                    for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                        this.WriteObject(array.GetValue(i, j));
            }
            else
            {
                throw new NotSupportedException("The pipe protocol has no form for " + value.GetType() + ".");
            }
        }
    }
}
