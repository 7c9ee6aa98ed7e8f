/*
 * Wraps a value behind getter and setter delegates with a lazily filled cache so that UI code can
 * bind to it and be told when it changes. GetInstance builds a wrapper for a named property of a
 * source object by reflection and caches it per source in a weak table, so repeated requests for
 * the same source and name return the same wrapper. When the source raises PropertyChanged for
 * that name, or for all properties, the wrapper is invalidated. UpdateSource looks for an
 * UpdateSource method on the source and runs it at once, or queues it in Global.UpdateMap while
 * Global.AllowUpdates is false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Linq.Expressions;

using Prirebex.Model;
using System.Reflection.Emit;

namespace Solrotec.LossReserving.UI.Common
{
	/// <summary>
	/// Use the static methods to get an instance, e.g. PropertyObject.Create(() => value) or PropertyObject.Create(() => value, a => value = a).
	/// </summary>
	public class PropertyObject : PropertyObject<object>
	{
		public PropertyObject() : base()
		{

		}

		/// <summary>
		/// Set by InternalGetInstance to the owning object for reflected properties; UpdateSource
		/// calls that object's own UpdateSource method.
		/// </summary>
		public object Source { get; set; }
		/// <summary>
		/// Set to true by AttachToSource only when the source implements INotifyPropertyChanged;
		/// while false, UpdateSource returns without doing anything.
		/// </summary>
		public bool AllowUpdateSource { get; set; } = false;

		public static void InvalidateCache(object source)
		{
			// Empties the cached wrappers for the source, so the next GetInstance builds new ones;
			// wrappers already handed out keep their PropertyChanged subscriptions.
			_propCache.GetOrCreateValue(source).Clear();
		}

		public static PropertyObject GetInstance(object source, string propertyName = "")
		{
			return InternalGetInstance(source, propertyName, false);
		}
		/// <summary>
		/// Returns null instead of building a wrapper when the source has no cache entry or the
		/// name was never requested.
		/// </summary>
		public static PropertyObject GetExistingInstance(object source, string propertyName = "")
		{
			return InternalGetInstance(source, propertyName, true);
		}

		private static PropertyObject InternalGetInstance(object source, string propertyName, bool existingInstanceOnly)
		{
			// Null and empty names share one key, which stands for a wrapper of the source object
			// itself.
			if (propertyName == null) propertyName = String.Empty;

			// Wrappers of wrappers are unwrapped to their current value, which is then looked up
			// through GetInstance; null data gives a new NullPropertyObject that is not cached.
			if (source is ObjectDataProvider)
			{
				var odp = (ObjectDataProvider)source;
				if (odp.Data == null) return new NullPropertyObject();
				return GetInstance(odp.Data, propertyName);
			}
			if (source is PropertyObject)
			{
				var po = (PropertyObject)source;
				if (po.Value == null) return new NullPropertyObject();
				return GetInstance(po.Value, propertyName);
			}

			Dictionary<string, PropertyObject> propertys;
			if (existingInstanceOnly)
			{
				if (!_propCache.TryGetValue(source, out propertys))
				{
					return null;
				}
			}
			else
			{
				propertys = _propCache.GetOrCreateValue(source);
			}

			PropertyObject propertyObject = null;
			// In existing-only mode a miss returns the null left in propertyObject by TryGetValue.
			if (propertys.TryGetValue(propertyName, out propertyObject) || existingInstanceOnly)
			{
				return propertyObject;
			}

			if (String.IsNullOrEmpty(propertyName))
			{
				propertyObject = new PropertyObject(() => source);
				AttachToSource(propertyObject, source, propertyName);
			}
			else
			{
				var prop = FindProperty(source, propertyName);
				if (prop != null)
				{
					var returnType = prop.PropertyType;
					// A property already typed PropertyObject is returned as stored, without
					// setting Source or subscribing to the source.
					if (returnType == typeof(PropertyObject))
					{
						// The class already provides the PropertyObject. Just return it.
						propertyObject = (PropertyObject)source.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, source, null);
					}
					else
					{
						// We have to wrap the value (or reference) in a PropertyObject.
						Type propertyType = typeof(PropertyObject<>).MakeGenericType(returnType);
						// The delegate from FactoryBuilder for the closed PropertyObject<T>.Create
						// is called with the source and property, giving a wrapper whose delegates
						// call that property's get and set methods on this source.
						propertyObject = FactoryBuilder.Generate<Func<object, PropertyInfo, PropertyObject>>(propertyType, "Create")(source, prop);
						propertyObject.Source = source;
						AttachToSource(propertyObject, source, propertyName);
					}
				}
				else
				{
					// An unknown name yields an empty-string placeholder, which is cached like any
					// other result.
					propertyObject = new NullPropertyObject();
				}
			}

			// Later calls with the same source and name, e.g. GetInstance(order, "Total") twice,
			// get this same object.
			propertys[propertyName] = propertyObject;
			return propertyObject;
		}

		/// <summary>
		/// Looks on the runtime class first, then on each implemented interface in turn; the first
		/// match is used.
		/// </summary>
		private static PropertyInfo FindProperty(object source, string propertyName)
		{
			Type t = source.GetType();
			PropertyInfo prop = t.GetProperty(propertyName);
			if (prop != null) return prop;

			foreach (var type in t.GetInterfaces())
			{
				prop = type.GetProperty(propertyName);
				if (prop != null) return prop;
			}

			return null;
		}

		private static void AttachToSource(PropertyObject po, object source, string propertyName)
		{
			if (source is INotifyPropertyChanged)
			{
				po.AllowUpdateSource = true;
				((INotifyPropertyChanged)source).PropertyChanged += (sender, args) =>
				{
					// An empty or null PropertyName is the usual signal that all properties
					// changed, so it invalidates every attached wrapper of the source.
					if (string.IsNullOrEmpty(args.PropertyName) || string.Equals(propertyName, args.PropertyName))
					{
						po.Invalidate(false);
					}
				};
			}
		}

		public override void UpdateSource(object parameter)
		{
			if (!AllowUpdateSource)
				return;
			Action updateAction = () =>
			{
				// UpdateSource() is non-standard for WPF and has to be called manually.  If the
				//  underlying object it defined, then check to see if it has a method with this
				//  name.  If so, then call it with or without a parameter depending on what it
				//  takes.
				if (this.Source != null)
				{
					var method = this.Source.GetType().GetMethod("UpdateSource");
					if (method != null)
					{
						var parameters = method.GetParameters();
						// A method taking exactly one object parameter receives the parameter; any
						// other signature is invoked with no arguments.
						if (parameters.Length == 1 &&
							parameters[0].ParameterType == typeof(object))
						{
							method.Invoke(this.Source, new object[] { parameter });
						}
						else
						{
							method.Invoke(this.Source, null);
						}
					}
				}
			};

			// While updates are held back, only one action is queued per source: a later call for
			// a source already in the map is dropped, so the first queued parameter is kept.
			if (!Global.AllowUpdates)
			{
				if (this.Source != null && !Global.UpdateMap.ContainsKey(this.Source))
				{
					Global.UpdateMap.Add(this.Source, updateAction);
				}
			}
			else
			{
				updateAction.Invoke();
			}
		}

		public PropertyObject(Func<object> getDelegate, Action<object> setDelegate = null, Func<bool> validFunc = null) : base(getDelegate, setDelegate, validFunc)
		{

		}

		public PropertyObject(Func<DependencyContext, object> getDelegate, Action<object> setDelegate = null) : base(getDelegate, setDelegate, null)
		{

		}

		/// <summary>
		/// Adapts typed delegates to object-typed ones; the setter casts with (T), so assigning a
		/// value of another type throws InvalidCastException.
		/// </summary>
		public static PropertyObject Create<T>(Func<T> getDelegate, Action<T> setDelegate = null, Func<bool> validFunc = null)
		{
			Action<object> set = null;
			if (setDelegate != null)
			{
				set = (value) => setDelegate((T)value);
			}
			return new PropertyObject(() => getDelegate(), set, validFunc);
		}

		/// <summary>
		/// ConditionalWeakTable compares keys by reference and does not keep a source alive, so its
		/// wrappers can be collected with it.
		/// </summary>
		private static ConditionalWeakTable<object, Dictionary<string, PropertyObject>> _propCache = new ConditionalWeakTable<object, Dictionary<string, PropertyObject>>();
	}

	public class PropertyObject<T> : PropertyObjectBase
	{
		public PropertyObject(Func<T> getDelegate, Action<T> setDelegate, Func<bool> validFunc) : this(context => getDelegate(), setDelegate, validFunc) { }

		public override Type ValueType => typeof(T);

		/// <summary>
		/// Primary constructor.
		/// </summary>
		/// <param name="getDelegate">The function for getting the value</param>
		/// <param name="setDelegate">The function for setting the value</param>
		/// <param name="validFunc">The function to determine if the cached value is no longer legal.  If not given, then
		/// cached values are always deemed valid.</param>
		public PropertyObject(Func<DependencyContext, T> getDelegate = null, Action<T> setDelegate = null, Func<bool> validFunc = null)
		{
			// Shared by the GetValue and SetValue closures below; it is the wrapper's only storage
			// for its value.
			T cachedValue = default(T);
			if (validFunc == null)
				validFunc = () => true;

			if (getDelegate != null)
			{
				// If the caller gave a getDelegate, then we assume cachedValue will never be used.  Not the
				//  most functional approach, but it does simplify the logic.
				var context = GetContext();
				GetValue = () =>
				{
					// Lazy read: the getter runs only when _isCacheValid is false. If validFunc
					// returns false, the cache is still marked valid but keeps its previous value,
					// default(T) on the first read.
					if (!_isCacheValid)
					{
						if (validFunc())
						{
							cachedValue = getDelegate(context);
						}
						_isCacheValid = true;
					}
					return cachedValue;
				};
			}
			else
			{
				// If there is no getDelegate, the caller must be using cachedValue.
				GetValue = () => cachedValue;
			}

			if (setDelegate != null)
			{
				SetValue = (value) =>
				{
					// object.Equals comparison: assigning the current value neither calls
					// setDelegate nor invalidates.
					if (!Equals(value, GetValue()))
					{
						setDelegate(value);
						// If the user gave a setDelegate, we have no way of determining the cached value as
						//  a result of the set, so we just invalidate the cache.
						Invalidate(true);
					}
				};
			}
			else if (getDelegate == null)
			{
				// Without delegates the wrapper simply holds the value in cachedValue.
				SetValue = (value) =>
				{
					if (!Equals(value, GetValue()))
					{
						cachedValue = value;
						Invalidate(true);
					}
				};
			}
			else
			{
				// Getter but no setter: the wrapper is read-only and writes are ignored.
				SetValue = (value) => { };
			}
		}

		/// <summary>
		/// Binds open getter and setter methods to the source instance; a setter is used only if it
		/// is public, and a null pinfo throws MissingMemberException.
		/// </summary>
		public static PropertyObject Create(object source, PropertyInfo pinfo)
		{
			if (pinfo != null)
			{
				var set = pinfo.GetSetMethod();
				var @get = (Func<T>)Delegate.CreateDelegate(typeof(Func<T>), source, pinfo.GetGetMethod());
				Action<T> @set2 = null;
				if (set != null)
				{
					@set2 = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), source, set);
				}
				if (@set2 != null)
				{
					return new PropertyObject(() => @get(), (value) => @set2((T)value), null);
				}
				else
				{
					return new PropertyObject(() => @get(), null, null);
				}
			}
			else
			{
				throw new MissingMemberException();
			}
		}

		public Func<T> GetValue { get; private set; }
		public Action<T> SetValue { get; private set; }

		public T Value
		{
			get { return GetValue(); }
			// FormattedValue is announced after every assignment, even when SetValue skipped an
			// equal value.
			set { SetValue(value); NotifyPropertyChanged("FormattedValue"); }
		}

		public T Get(DependencyContext context = null)
		{
			// The context is registered with the base class before the value is read.
			base.AddContext(context);
			return Value;
		}

		public U Get<U>(DependencyContext context = null) where U : T
		{
			// Throws InvalidCastException if the current value is not a U.
			return (U)Get(context);
		}

		public string FormattedValue
		{
			get
			{
				var val = Value;
				if (val == null)
					return string.Empty;
				// Dates show only the year, e.g. 30 June 2021 gives "2021"; a NaN double gives an
				// empty string.
				if (val is DateTime)
					return ((DateTime)(object)val).ToString("yyyy");
				if (val is double && Double.IsNaN((double)(object)val))
					return string.Empty;
				string s;
				// Formatting applies only with a non-empty NumberFormat and an IFormattable value,
				// e.g. 1234.56 with "N0" in an en-US culture gives "1,235"; NumberFormatInfo, when
				// set, replaces the current culture.
				if (!string.IsNullOrEmpty(NumberFormat) && val is IFormattable)
				{
					var formattable = (IFormattable)val;
					if (NumberFormatInfo == null)
					{
						s = formattable.ToString(NumberFormat, CultureInfo.CurrentCulture);
					}
					else
					{
						s = formattable.ToString(NumberFormat, NumberFormatInfo);
					}
				}
				else
				{
					s = val.ToString();
				}
				return s;
			}
		}

		private string _NumberFormat = null;
		public string NumberFormat
		{
			get { return _NumberFormat; }
			set
			{
				if (_NumberFormat != value)
				{
					_NumberFormat = value;
					NotifyPropertyChanged("FormattedValue");
				}
			}
		}

		private NumberFormatInfo _NumberFormatInfo = null;
		public NumberFormatInfo NumberFormatInfo
		{
			get { return _NumberFormatInfo; }
			set
			{
				if (_NumberFormatInfo == value)
					return;

				_NumberFormatInfo = value;
				NotifyPropertyChanged("FormattedValue");
			}
		}

		private bool _hasRedForeground = false;
		/// <summary>
		/// Unlike NumberFormat, this and TextDecoration raise no change notification when set.
		/// </summary>
		public bool HasRedForeground
		{
			get { return _hasRedForeground; }
			set
			{
				if (_hasRedForeground == value)
					return;

				_hasRedForeground = value;
			}
		}

		private TextDecorationCollection _textDecoration = null;
		public TextDecorationCollection TextDecoration
		{
			get { return _textDecoration; }
			set
			{
				if (_textDecoration == value)
					return;

				_textDecoration = value;
			}
		}

		/// <summary>
		/// Picks a blank by the runtime type of the current value, or by T when it is null: string
		/// gives "", double gives NaN, other value types their zero instance, reference types null.
		/// E.g. T object holding int 5 gives boxed 0.
		/// </summary>
		public T GetDefault()
		{
			var value = GetValue();
			Type t;
			if (value == null)
				t = typeof(T);
			else
				t = value.GetType();
			if (t == typeof(string))
				return (T)(object)string.Empty;
			if (t == typeof(double))
				return (T)(object)double.NaN;
			if (t.IsValueType)
				return (T)Activator.CreateInstance(t);
			return default(T);
		}
	}

	/// <summary>
	/// Placeholder returned for missing properties and null data; its getter yields an empty
	/// string.
	/// </summary>
	public class NullPropertyObject : PropertyObject
	{
		public NullPropertyObject() : base(() => string.Empty)
		{

		}
	}

}
