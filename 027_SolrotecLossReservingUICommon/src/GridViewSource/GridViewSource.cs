/*
 * Builds and caches grid data source adapters for a named property of an object that raises
 * property change notifications. Get looks up a per-object dictionary keyed by property name. On a
 * miss, it reflects over the property and creates a TwoDimensionProperty, SingleDimensionProperty
 * or ScalarProperty adapter. NotifyCellChanged finds an adapter created earlier and has it raise
 * its cell change event. Every access to an object's cache locks on that object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Reflection;

namespace Solrotec.LossReserving.UI.Common.GridViewSource
{
    public static class GridViewSource
    {
        /// <summary>
        /// The table holds its keys weakly: it does not keep a source alive, and a source's
        /// dictionary is dropped once the source is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<string, IGridDataSource>> cache =
            new ConditionalWeakTable<object, Dictionary<string, IGridDataSource>>();

        /// <summary>
        /// These are open generic definitions, closed over a concrete type when an adapter is
        /// created. The object argument only serves to name the type.
        /// </summary>
        private static readonly Type twoDimType = typeof(TwoDimensionProperty<object>).GetGenericTypeDefinition();
        private static readonly Type oneDimType = typeof(SingleDimensionProperty<object>).GetGenericTypeDefinition();
        private static readonly Type scalarType = typeof(ScalarProperty<object>).GetGenericTypeDefinition();

        /// <summary>
        /// The adapter is closed over the property's own element or value type. Repeated calls with
        /// the same object and name return the same instance.
        /// </summary>
        public static IGridDataSource Get(INotifyPropertyChanged source, string propertyName)
        {
            lock (source)
            {
                var objSource = GetSourceCache(source);
                IGridDataSource val;
                if (!objSource.TryGetValue(propertyName, out val))
                {
                    val = InitializeGridViewSource(source, propertyName);
                    objSource[propertyName] = val;
                }
                return val;
            }
        }

        /// <summary>
        /// A cached adapter from either overload is cast to IGridDataSource&lt;T&gt;. For example,
        /// a double[,] property first fetched by the untyped Get holds a double adapter, so a later
        /// Get&lt;object&gt; throws InvalidCastException.
        /// </summary>
        public static IGridDataSource<T> Get<T>(INotifyPropertyChanged source, string propertyName)
        {
            lock (source)
            {
                var objSource = GetSourceCache(source);
                IGridDataSource val;
                if (objSource.TryGetValue(propertyName, out val))
                    return (IGridDataSource<T>)val;

                var newObj = InitializeGridViewSource<T>(source, propertyName);
                objSource[propertyName] = newObj;
                return newObj;
            }
        }

        private static IGridDataSource InitializeGridViewSource(INotifyPropertyChanged source, string propertyName)
        {
            // GetProperty(string) finds only public properties. An unknown name throws
            // KeyNotFoundException and nothing is cached.
            var prop = source.GetType().GetProperty(propertyName);
            if (prop == null)
                throw new KeyNotFoundException(string.Format("Property {0} not found on type {1}", propertyName, source.GetType().FullName));

            // Any array type takes the array path. Everything else, including collection types
            // such as List, is treated as a scalar.
            return prop.PropertyType.IsArray ? GetArraySource(source, prop) : GetScalarSource(source, prop);
        }

        private static IGridDataSource<T> InitializeGridViewSource<T>(INotifyPropertyChanged source, string propertyName)
        {
            var prop = source.GetType().GetProperty(propertyName);
            if (prop == null)
                throw new KeyNotFoundException(string.Format("Property {0} not found on type {1}", propertyName, source.GetType().FullName));

            return prop.PropertyType.IsArray ? GetArraySource<T>(source, prop) : GetScalarSource<T>(source, prop);
        }

        private static IGridDataSource GetArraySource(INotifyPropertyChanged source, PropertyInfo prop)
        {
            // Rank 1 maps to SingleDimensionProperty and rank 2 to TwoDimensionProperty, while
            // rank 3 or more throws ArgumentException.
            var rank = prop.PropertyType.GetArrayRank();
            if (rank > 2)
                throw new ArgumentException("Arrays with more than 2 dimensions are not supported");
            var genType = rank == 1 ? oneDimType : twoDimType;
            // Activator passes the source and the PropertyInfo to the constructor, so each adapter
            // type needs a (source, PropertyInfo) constructor.
            return
                (IGridDataSource)
                Activator.CreateInstance(genType.MakeGenericType(prop.PropertyType.GetElementType()), source, prop);
        }

        private static IGridDataSource<T> GetArraySource<T>(INotifyPropertyChanged source, PropertyInfo prop)
        {
            var rank = prop.PropertyType.GetArrayRank();
            if (rank > 2)
                throw new ArgumentException("Arrays with more than 2 dimensions are not supported");
            var genType = rank == 1 ? oneDimType : twoDimType;
            // The adapter is closed over T, not over the array's element type.
            return (IGridDataSource<T>)Activator.CreateInstance(genType.MakeGenericType(typeof(T)), source, prop);
        }
        private static IGridDataSource GetScalarSource(INotifyPropertyChanged source, PropertyInfo prop)
        {
            return
                (IGridDataSource)
                Activator.CreateInstance(scalarType.MakeGenericType(prop.PropertyType), source, prop);
        }

        private static IGridDataSource<T> GetScalarSource<T>(INotifyPropertyChanged source, PropertyInfo prop)
        {
            return
                (IGridDataSource<T>)
                Activator.CreateInstance(scalarType.MakeGenericType(typeof(T)), source, prop);
        }

        private static Dictionary<string, IGridDataSource> GetSourceCache(INotifyPropertyChanged source)
        {
            // GetOrCreateValue adds an empty dictionary on first use, so any Get call registers
            // the object even if creating the adapter then throws.
            return cache.GetOrCreateValue(source);
        }

        /// <summary>
        /// Uses TryGetValue rather than GetOrCreateValue, so notifying for an object or property
        /// never fetched through Get creates nothing and returns quietly.
        /// </summary>
        public static void NotifyCellChanged(object source, string propertyName, int row, int column)
        {
            // Locks on the same object as Get, so a notification cannot interleave with adapter
            // creation for that source.
            lock (source)
            {
                Dictionary<string, IGridDataSource> objSource;
                if (!cache.TryGetValue(source, out objSource))
                    return;

                IGridDataSource val;
                if (!objSource.TryGetValue(propertyName, out val))
                    return;

                val.RaiseCellChanged(row, column);
            }
        }
    }
}
