using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Prirebex.Model
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Pad a sequence with a default value... say you want to allow zipping two sequences of two different lengths
        /// A.Pad(default(A)).Zip(B, (a, b) => Selector(a, b)).LimitLengthOf(B....)
        /// </summary>
        /// <param name="source">The source sequence</param>
        /// <param name="padValue">The value with which to pad the source</param>
        /// <typeparam name="T">The type of the source</typeparam>
        /// <returns>The padded source</returns>
        public static IEnumerable<T> Pad<T>(this IEnumerable<T> source, T padValue)
        {
            // The result never ends, so it must be bounded by Take, Zip or similar. For example,
            // {1, 2}.Pad(0) yields 1, 2, 0, 0, and so on. An empty source yields only pad values.
            return new[] { source, Repeat(padValue) }.SelectMany(a => a);
        }

        /// <summary>
        /// Pads a sequence with default(T) values, without end.
        /// </summary>
        public static IEnumerable<T> Pad<T>(this IEnumerable<T> source)
        {
            return source.Pad(default(T));
        }

        /// <summary>
        /// Creates an infinite sequence with a repeated value
        /// </summary>
        /// <param name="value">The value to repeat</param>
        /// <typeparam name="T">The type of the sequence element</typeparam>
        /// <returns>An infinite sequence of a repeated value</returns>
        public static IEnumerable<T> Repeat<T>(T value)
        {
            // Elements are produced through yield only when requested. Enumerating without a bound
            // never returns.
            while (true)
                yield return value;
        }

        /// <summary>
        /// Perform an action on each item in a collection
        /// Isn't in linq but I find myself wishing it was quite frequentyl
        /// </summary>
        /// <param name="source">The source sequence</param>
        /// <param name="action">The action to perform on each element</param>
        /// <typeparam name="T">The type of the sequence element</typeparam>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Unlike LINQ operators, this runs eagerly at the call, and a null source or action
            // throws.
            foreach (var obj in source) action.Invoke(obj);
        }

        /// <summary>
        /// Creates an infinite sequence of integers
        /// </summary>
        /// <value>The infinite positive integer sequence</value>
        public static IEnumerable<int> Integers { get { return Enumerable.Range(0, int.MaxValue); } }

        /// <summary>
        /// Performs an action if an object is of the specified type
        /// Ex: someValues.OfType&lt;AllRiskPremium&gt;().ForEach(apr => apr.DoSomethingPremiumRelated())
        /// could also be written as
        /// someValues.ForEach(val => val.DoIf&lt;AllRiskPremium&gt;(apr => apr.DoSomethingPremiumRelated()))
        /// </summary>
        /// <param name="obj">The object to check</param>
        /// <param name="action">The action with which to perform on <see cref="obj"/> if it is of T</param>
        /// <typeparam name="T">Allows for cast of action parameter</typeparam>
        public static void DoIf<T>(this object obj, Action<T> action)
        {
            // The is check fails for null, so a null obj never invokes the action.
            if (obj is T) action.Invoke((T)obj);
        }

        /// <summary>
        /// Performs an action if the object is null
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <param name="action">The action to invoke if it is null</param>
        public static void DoIfNull(this object obj, Action action)
        {
            // The comparison is by reference on object, so an overloaded == on the runtime type is
            // not used.
            if (obj == null) action.Invoke();
        }

        /// <summary>
        /// Given an object, uses reflection to evaluate the property of the same name on the current object.
        /// </summary>
        /// <param name="val">The object from which to extract the property</param>
        /// <param name="propertyName">The name of the property</param>
        /// <typeparam name="T">The type of property desired</typeparam>
        /// <returns>If found, the property cast as T</returns>
        /// <example>
        /// var loader = new Startup().Init() as IModelLoader;
        /// string folderPath = loader.GetPropertyObject&lt;string&gt;("FolderPath");
        /// folderPath.ShouldBe(@"C:\Arius\SampleFiles");
        /// </example>
        public static T GetPropertyObject<T>(this object val, string propertyName) where T : class
        {
            // A null target or a null name returns null rather than throwing.
            if (null == val || null == propertyName) return null;

            // The name lookup through TypeDescriptor is case-sensitive. A missing property and a
            // value that is not a T both give null.
            return TypeDescriptor.GetProperties(val)[propertyName]?.GetValue(val) as T;
        }
    }
}
