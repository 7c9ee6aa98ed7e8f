/*
 * Presents a PropertyObject's value as a two-dimensional grid of PropertyObject cells through an
 * ArrayAdapter that is rebuilt lazily from the input. The input may hold another
 * PropertyObjectArray, an ArrayAdapter, a one- or two-dimensional array, or any other value
 * treated as a scalar. Cell changes raised by the adapter are passed to the input's UpdateSource
 * and re-raised as ArrayChanged. Transpose, NanToZero and the Join methods chain new arrays whose
 * inputs read this array's adapter, and Resync writes fresh values into an existing grid with
 * AllowUpdateSource off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.Common
{
	public class PropertyObjectArray : PropertyObjectBase
	{
		/// <summary>
		/// Maps each input PropertyObject to one array; GetInstance uses it so the same input
		/// yields the same array.
		/// </summary>
		private static ConditionalWeakTable<PropertyObject, PropertyObjectArray> _propCache = new ConditionalWeakTable<PropertyObject, PropertyObjectArray>();

		public int LengthX { get { return _propAdapter.Value.LengthX; } }
		public int LengthY { get { return _propAdapter.Value.LengthY; } }
		public PropertyObject this[int x, int y] { get { return _propAdapter.Value[x, y]; } }
		public RowAdapter[] Row { get { return _propRow.Value; } }
		public IEnumerable<RowAdapter> Rows { get { return Row; } }

		[Input]
		private PropertyObject _propInput;

		[Output]
		private PropertyObject<ArrayAdapter> _propAdapter;

		[Output]
		private PropertyObject<RowAdapter[]> _propRow;

		/// <summary>
		/// The new array's input reads this adapter through its own context and wraps it, so it is
		/// rebuilt whenever this adapter is.
		/// </summary>
		public PropertyObjectArray Transpose()
		{
			return new PropertyObjectArray(
				new PropertyObject(
					context => new ArrayAdapterTransposed(_propAdapter.Get(context))
				)
			);
		}

		public PropertyObjectArray NanToZero()
		{
			return new PropertyObjectArray(
				new PropertyObject(
					context => new ArrayAdapterNanToZero(_propAdapter.Get(context))
				)
			);
		}

		private PropertyObjectArray(PropertyObject input)
		{
			_propInput = input;
			// Kept across rebuilds so that a new array of rank 1 or 2 only replaces its Array and
			// the adapter object stays the same.
			ArrayAdapterForArray arrayAdapterForArray = null;
			EventHandler<ArrayValueChangedEventArgs> adapterChangedHandler = (sender, e) =>
					{
						_propInput.UpdateSource(e);
						RaiseArrayChanged(e);
					};
			_propAdapter = new PropertyObject<ArrayAdapter>(
				(context => {
					var inputValue = _propInput.Get(context);
					ArrayAdapter newAdapter;
					if (inputValue is PropertyObjectArray)
					{
						newAdapter = ((PropertyObjectArray)inputValue)._propAdapter.Get(context);
					}
					else if (inputValue is ArrayAdapter)
					{
						newAdapter = (ArrayAdapter)inputValue;
					}
					else if (inputValue is System.Array)
					{
						var array = (System.Array)inputValue;
						switch (array.Rank)
						{
							case 1:
							case 2:
								if (arrayAdapterForArray == null)
								{
									arrayAdapterForArray = new ArrayAdapterForArray(array);
								}
								else
								{
									arrayAdapterForArray.Array = array;
								}
								newAdapter = arrayAdapterForArray;
								break;
							default:
								// Arrays of rank 3 or more throw NotSupportedException.
								throw new NotSupportedException();
						}
					}
					else
					{
						// Any other value, null included, is served as a scalar adapter over the
						// input.
						newAdapter = new ArrayAdapterForScalar(_propInput);
					}
					// The handler is removed before being added, so a reused adapter holds it only once.
					newAdapter.ArrayChanged -= adapterChangedHandler;
					newAdapter.ArrayChanged += adapterChangedHandler;
					return newAdapter;
				})
			);
			_propRow = new PropertyObject<RowAdapter[]>(
				(context) =>
				{
					var lengthY = _propAdapter.Get(context).LengthY;
					var adapter = _propAdapter.Get(context);
					var rows = new RowAdapter[lengthY];
					for (int i = 0; i < lengthY; i++)
					{
						rows[i] = new RowAdapter(adapter, i);
					}
					return rows;
				});
			// If there is no context, then the result will never be cached.  This way the context will have a reference to it.
			_propAdapter.AddContext(GetContext());
			_propAdapter.AddDependentObject(_propRow);
		}

		private void RaiseArrayChanged(ArrayValueChangedEventArgs eventArgs)
		{
			if (ArrayChanged != null)
				ArrayChanged(this, eventArgs);
		}
		public event EventHandler<ArrayValueChangedEventArgs> ArrayChanged;


		/// <summary>
		/// The joined adapter receives the columns' adapters in argument order.
		/// </summary>
		public static PropertyObjectArray Join(params PropertyObjectArray[] columns)
		{
			return new PropertyObjectArray(
				new PropertyObject(
					(context) =>
					{
						var joinedArray = columns.Select(a => a._propAdapter.Get(context)).ToArray();
						return new ArrayAdapterForJoinedColumns(joinedArray);
					}
				)
			);
		}

		/// <summary>
		/// Places column 0 of column first, then every column of matrix, e.g. a matrix with LengthX
		/// 3 gives four joined columns; matrix.LengthX is read on each rebuild.
		/// </summary>
		public static PropertyObjectArray JoinColumnAndMatrix(PropertyObjectArray column, PropertyObjectArray matrix)
		{
			return new PropertyObjectArray(
				new PropertyObject(
					(context) =>
					{
						var columns = Enumerable.Range(0, matrix.LengthX).Select(c => new ColumnAdapter(matrix._propAdapter.Get(context), c));
						var joinedAdapters = new List<ColumnAdapter>() { new ColumnAdapter(column._propAdapter.Get(context), 0) };
						joinedAdapters.AddRange(columns);
						var joinedArray = joinedAdapters.ToArray();
						return new ArrayAdapterForJoinedColumns(joinedArray);
					}
				)
			);
		}

		public IEnumerable<ColumnAdapter> GetColumns()
		{
			// Reads the adapter without a context, once per column as the sequence is enumerated.
			return Enumerable.Range(0, LengthX).Select(c => new ColumnAdapter(_propAdapter.Get(),c));
		}

		public static PropertyObjectArray GetInstance(PropertyObject input)
		{
			return _propCache.GetValue(input, a => new PropertyObjectArray(a));
		}

		public static void Resync<T>(Expression<Func<T>> expr)
		{
			// Acts only when GetInstance was earlier called for this source and name; otherwise it
			// does nothing.
			var propObject = PropertyObject.GetExistingInstance(ExpressionHelper.GetInstance<T>(expr), ExpressionHelper.GetName<T>(expr));
			if (propObject != null)
			{
				var propArray = PropertyObjectArray.GetInstance(propObject);
				// Turned off so the cell writes do not call UpdateSource on the source; it is set
				// back to true afterwards whatever it was before, and stays off if a write throws.
				propObject.AllowUpdateSource = false;
				propArray[0, 0].Value = ExpressionHelper.GetValue<T>(expr);
				propObject.AllowUpdateSource = true;
			}
		}

		public static void Resync<T>(Expression<Func<T[]>> expr)
		{
			var propObject = PropertyObject.GetExistingInstance(ExpressionHelper.GetInstance<T[]>(expr), ExpressionHelper.GetName<T[]>(expr));
			if (propObject != null)
			{
				var propArray = PropertyObjectArray.GetInstance(propObject);
				propObject.AllowUpdateSource = false;
				var values = ExpressionHelper.GetValue<T[]>(expr);
				for (int i = 0; i < propArray.LengthX; i++)
				{
					// Cells past the end of values get default(T), and extra values are ignored,
					// e.g. LengthX 5 with three values sets cells 3 and 4 to default.
					propArray[i,0].Value = i < values.Length ? values[i] : default(T);
				}
				propObject.AllowUpdateSource = true;
			}
		}

		public static void Resync<T>(Expression<Func<T[,]>> expr)
		{
			var propObject = PropertyObject.GetExistingInstance(ExpressionHelper.GetInstance<T[,]>(expr), ExpressionHelper.GetName<T[,]>(expr));
			if (propObject != null)
			{
				var propArray = PropertyObjectArray.GetInstance(propObject);
				propObject.AllowUpdateSource = false;
				var values = ExpressionHelper.GetValue<T[,]>(expr);
				for (int x = 0; x < propArray.LengthX; x++)
				{
					for (int y = 0; y < propArray.LengthY; y++)
					{
						// Same padding in two dimensions: x is checked against dimension 0 of
						// values and y against dimension 1.
						propArray[x,y].Value = x < values.GetLength(0) && y < values.GetLength(1) ? values[x,y] : default(T);
					}
				}
				propObject.AllowUpdateSource = true;
			}
		}
	}
}
