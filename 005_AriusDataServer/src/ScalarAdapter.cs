/*
 * Maps a single scalar value to and from a cell, ignoring partref.
 */
using System;

using Prirebex.Model.Interface;

namespace AriusDataServer
{
    internal class ScalarAdapter : DataAdapter
    {
        readonly IScalarModel _model;

        public ScalarAdapter(IScalarModel model)
        {
            this._model = model;
        }

        public override object GetData(object partref)
        {
            // An unset model yields a null double, which is passed to GetValueForExcel.
            double? value = null;
            if (this._model.HasValue)
                value = this._model.Value;

            return value.GetValueForExcel();
        }

        public override bool SetData(object partref, object value)
        {
            try
            {
                if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
                    this._model.ClearValue();
                else if (value is Array)
                {
                    var helper = new ArrayHelper((Array)value, true);
                    var v = helper.GetValueFromExcel(0);
                    return this.SetData(partref, v);
                }
                else
                    this._model.SetValue(Convert.ToDouble(value));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public override object GetColumnLabels(object partref)
        {
            // Returns a single name rather than an array of labels.
            return this._model.CatalogRef.Name;
        }
    }
}
