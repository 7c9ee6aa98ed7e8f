/*
 * Exposes the members of an enum type as an observable list for bindings, rebuilding it whenever
 * any dependency property on the object changes. With EnumType set to an enum, Values holds every
 * member. When IncludedValues holds a comma-separated list, Values holds only the entries that
 * parse, in the order written. A null or non-enum type empties the list. Values is one collection
 * created in the constructor and cleared and refilled in place, so a binding to it sees the
 * updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public class EnumValueListProvider : DependencyObject
    {
        public static readonly DependencyProperty EnumTypeProperty =
            DependencyProperty.Register(nameof(EnumType), typeof(Type), typeof(EnumValueListProvider), new PropertyMetadata(null));

        public static readonly DependencyProperty IncludedValuesProperty =
            DependencyProperty.Register(nameof(IncludedValues), typeof(string), typeof(EnumValueListProvider), new PropertyMetadata(null));

        /// <summary>
        /// Registered read-only, so only this class can set Values, through this key. Outside code
        /// reads it through ValuesProperty.DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey ValuesProperty =
            DependencyProperty.RegisterReadOnly(nameof(Values), typeof(ObservableCollection<object>), typeof(EnumValueListProvider), new PropertyMetadata(null));

        public Type EnumType
        {
            get { return (Type)GetValue(EnumTypeProperty); }
            set { SetValue(EnumTypeProperty, value); }
        }

        public string IncludedValues
        {
            get { return (string)GetValue(IncludedValuesProperty); }
            set { SetValue(IncludedValuesProperty, value); }
        }

        public ObservableCollection<object> Values
        {
            get { return (ObservableCollection<object>)GetValue(ValuesProperty.DependencyProperty); }
            private set { SetValue(ValuesProperty, value); }
        }

        public EnumValueListProvider()
        {
            // This assignment itself raises OnPropertyChanged, which runs UpdateValueList with a
            // null EnumType and leaves the new collection empty.
            Values = new ObservableCollection<object>();
        }

        /// <summary>
        /// Every property change, Values included, triggers a full rebuild, so EnumType and
        /// IncludedValues can be set in either order.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            UpdateValueList();
        }

        private void UpdateValueList()
        {
            if (EnumType == null || !EnumType.IsEnum)
            {
                SetValues(new object[0]);
                return;
            }

            IEnumerable<object> rv;
            // Example: with IncludedValues "A, B, X" where X does not parse, the list becomes A
            // then B. Blank or whitespace-only text falls back to every member.
            if (!string.IsNullOrWhiteSpace(IncludedValues))
            {
                rv = ParseValues(IncludedValues);
            }
            else
            {
                rv = Enum.GetValues(EnumType).OfType<object>();
            }

            SetValues(rv);
        }

        /// <summary>
        /// Lazy: entries are trimmed and parsed only while SetValues enumerates them, after it has
        /// cleared the list. Entries that Enum.Parse rejects are skipped, and repeated entries are
        /// kept.
        /// </summary>
        private IEnumerable<object> ParseValues(string includedValues)
        {
            if (EnumType == null || !EnumType.IsEnum)
            {
                yield break;
            }

            string[] parts = includedValues.Split(',');
            foreach (string s in parts)
            {
                object part = null;
                try
                {
                    part = Enum.Parse(EnumType, s.Trim());
                }
                catch
                {
                    continue;
                }

                yield return part;
            }
        }

        /// <summary>
        /// Clears and refills rather than replacing the collection, so the instance bound to Values
        /// stays the same. A null sequence leaves it empty.
        /// </summary>
        private void SetValues(IEnumerable<object> values)
        {
            Values.Clear();
            if (values != null)
            {
                foreach (object o in values)
                {
                    Values.Add(o);
                }
            }
        }
    }
}
