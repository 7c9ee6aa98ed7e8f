/*
 * Each Read consumes exactly one tagged value from the stream, recursing into itself for every
 * array element, so nested arrays come back as object arrays inside object arrays.
 */
using System.IO;
using System.Text;

namespace AriusDataServer
{
    /// <summary>
    /// Reads one command argument sent by the client in the object form DataWriter writes. Arrays
    /// read back as object[] and object[,].
    /// </summary>
    internal class DataReader
    {
        private readonly BinaryReader _reader;

        public DataReader(Stream stream)
        {
            // The true leaves the stream open when the reader is disposed, so the caller keeps
            // ownership of it.
            this._reader = new BinaryReader(stream, new UTF8Encoding(), true);
        }

        public object Read()
        {
            var tag = this._reader.ReadByte();
            switch (tag)
            {
                case DataWriter.NullTag:
                    return null;
                case DataWriter.StringTag:
                    return this._reader.ReadString();
                case DataWriter.BooleanTag:
                    return this._reader.ReadBoolean();
                case DataWriter.IntegerTag:
                    return this._reader.ReadInt32();
                case DataWriter.DoubleTag:
                    return this._reader.ReadDouble();
                case DataWriter.VectorTag:
                    {
                        // The length comes first, then that many tagged values: tag 5, length 2,
                        // then an int and a string gives an object[2].
                        var vector = new object[this._reader.ReadInt32()];
                        for (int i = 0; i < vector.Length; i++)
                            vector[i] = this.Read();
                        return vector;
                    }
                case DataWriter.MatrixTag:
                    {
                        var rows = this._reader.ReadInt32();
                        // Rows are read before columns, as DataWriter writes them, and elements
                        // follow row by row.
                        var matrix = new object[rows, this._reader.ReadInt32()];
                        for (int i = 0; i < rows; i++)
                            for (int j = 0; j < matrix.GetLength(1); j++)
                                matrix[i, j] = this.Read();
                        return matrix;
                    }
                default:
                    // An unknown tag throws here, leaving that value's remaining bytes unread.
                    throw new InvalidDataException("Unknown object type " + tag + " from the client.");
            }
        }
    }
}
