// Stand-in for the MATLAB runtime's MathWorks.MATLAB.NET.Arrays.MWArray (the engine can't be had):
// an array handed to and from compiled M-functions. Only the members the project calls: the string
// conversion and ToString (012), and ConvertToNativeTypes (018).
using System;

namespace MathWorks.MATLAB.NET.Arrays
{
    public abstract class MWArray
    {
        /// <summary>The .NET value this array holds, as the given type.</summary>
        protected abstract object ToNative(Type type);

        public static implicit operator MWArray(string value)
        {
            return new MWCharArray(value);
        }

        /// <summary>Converts each array to the .NET type at the same index.</summary>
        public static object[] ConvertToNativeTypes(MWArray[] arrays, Type[] types)
        {
            var result = new object[arrays.Length];
            for (int i = 0; i < arrays.Length; i++)
            {
                if (arrays[i] == null)
                    throw new ArgumentException("MWArray output " + (i + 1) + " holds no value to convert to " + types[i].Name);
                result[i] = arrays[i].ToNative(types[i]);
            }
            return result;
        }
    }

    /// <summary>A text array.</summary>
    public class MWCharArray : MWArray
    {
        private readonly string text;

        public MWCharArray(string text)
        {
            this.text = text;
        }

        protected override object ToNative(Type type)
        {
            if (type != typeof(string))
                throw new InvalidCastException("A MATLAB char array converts to String, not to " + type.Name);
            return text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A .NET object handed through the runtime unchanged (structs, arrays, numbers).</summary>
    public class MWObjectArray : MWArray
    {
        private readonly object value;

        public MWObjectArray(object value)
        {
            this.value = value;
        }

        protected override object ToNative(Type type)
        {
            if (!type.IsInstanceOfType(value))
                throw new InvalidCastException("MATLAB output of type " + (value?.GetType().Name ?? "null") + " does not convert to " + type.Name);
            return value;
        }

        public override string ToString()
        {
            return value?.ToString() ?? string.Empty;
        }
    }
}
