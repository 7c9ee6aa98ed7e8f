namespace Calvovia
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// The client end of the data server's pipe protocol (005 AriusDataServer).
    /// Strings (commands, status and reply kind) go in frames as 005's StreamString writes them:
    /// a two-byte big-endian length, then that many UTF-8 bytes.
    /// Objects (command arguments and replies, 005's DataWriter) are one type byte, then the value
    /// in BinaryWriter form (little-endian, strings with a 7-bit encoded length and UTF-8):
    /// 0 null; 1 string; 2 bool; 3 int32; 4 double; 5 one-dimensional array: int32 length, then
    /// each element as an object; 6 two-dimensional array: int32 rows, int32 columns, then the
    /// elements row by row as objects. Arrays read back as object[] and object[,].
    /// </summary>
    internal class StreamHelper
    {
        private const byte NullTag = 0, StringTag = 1, BooleanTag = 2, IntegerTag = 3, DoubleTag = 4, VectorTag = 5, MatrixTag = 6;

        private readonly Stream m_stream;
        private readonly BinaryWriter m_writer;
        private readonly BinaryReader m_reader;
        private readonly UTF8Encoding m_encoding = new UTF8Encoding();

        public StreamHelper(Stream stream)
        {
            m_stream = stream;
            m_writer = new BinaryWriter(stream, m_encoding, true);
            m_reader = new BinaryReader(stream, m_encoding, true);
        }

        /// <summary>
        /// A string longer than a frame holds (65535 UTF-8 bytes) throws instead of being cut.
        /// </summary>
        public void WriteString(string value)
        {
            var bytes = m_encoding.GetBytes(value);
            if (bytes.Length > UInt16.MaxValue)
                throw new ArgumentException("A frame holds at most 65535 UTF-8 bytes.", "value");
            m_stream.WriteByte((byte)(bytes.Length / 256));
            m_stream.WriteByte((byte)(bytes.Length & 255));
            m_stream.Write(bytes, 0, bytes.Length);
            m_stream.Flush();
        }

        /// <summary>
        /// Returns null when the stream ends, e.g. when the server has closed the pipe.
        /// </summary>
        public string ReadString()
        {
            var high = m_stream.ReadByte();
            var low = high < 0 ? -1 : m_stream.ReadByte();
            if (low < 0)
                return null;
            var bytes = new byte[high * 256 + low];
            for (int read = 0, n; read < bytes.Length; read += n)
            {
                n = m_stream.Read(bytes, read, bytes.Length - read);
                if (n <= 0)
                    return null;
            }
            return m_encoding.GetString(bytes);
        }

        public void WriteObject(object value)
        {
            Write(value);
            m_writer.Flush();
        }

        private void Write(object value)
        {
            if (value == null)
            {
                m_writer.Write(NullTag);
            }
            else if (value is string)
            {
                m_writer.Write(StringTag);
                m_writer.Write((string)value);
            }
            else if (value is bool)
            {
                m_writer.Write(BooleanTag);
                m_writer.Write((bool)value);
            }
            else if (value is int)
            {
                m_writer.Write(IntegerTag);
                m_writer.Write((int)value);
            }
            else if (value is double)
            {
                m_writer.Write(DoubleTag);
                m_writer.Write((double)value);
            }
            else if (value is Array && ((Array)value).Rank == 1)
            {
                var array = (Array)value;
                m_writer.Write(VectorTag);
                m_writer.Write(array.Length);
                foreach (var item in array)
                    Write(item);
            }
            else if (value is Array && ((Array)value).Rank == 2)
            {
                var array = (Array)value;
                m_writer.Write(MatrixTag);
                m_writer.Write(array.GetLength(0));
                m_writer.Write(array.GetLength(1));
                for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                    for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                        Write(array.GetValue(i, j));
            }
            else
            {
                throw new NotSupportedException("The data server protocol has no form for " + value.GetType() + ".");
            }
        }

        public object ReadObject()
        {
            var tag = m_reader.ReadByte();
            switch (tag)
            {
                case NullTag:
                    return null;
                case StringTag:
                    return m_reader.ReadString();
                case BooleanTag:
                    return m_reader.ReadBoolean();
                case IntegerTag:
                    return m_reader.ReadInt32();
                case DoubleTag:
                    return m_reader.ReadDouble();
                case VectorTag:
                    {
                        var vector = new object[m_reader.ReadInt32()];
                        for (int i = 0; i < vector.Length; i++)
                            vector[i] = ReadObject();
                        return vector;
                    }
                case MatrixTag:
                    {
                        var rows = m_reader.ReadInt32();
                        var matrix = new object[rows, m_reader.ReadInt32()];
                        for (int i = 0; i < rows; i++)
                            for (int j = 0; j < matrix.GetLength(1); j++)
                                matrix[i, j] = ReadObject();
                        return matrix;
                    }
                default:
                    throw new InvalidDataException("Unknown object type " + tag + " from the data server.");
            }
        }
    }
}
