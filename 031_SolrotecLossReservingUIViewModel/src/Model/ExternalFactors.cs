/*
 * Holds a list of external factor values under a Guid id. Both are read or written through the
 * same Serialize call, with isLoading telling which direction is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class ExternalFactors : ISpecialSerializer
    {
        #region Fields
        private Guid _id;
        private List<double> _externalFactorsValues;
        #endregion //Fields

        #region ctor
        public ExternalFactors()
        {
            // Every new instance gets a fresh id, which a load replaces.
            _id = Guid.NewGuid();
            _externalFactorsValues = new List<double>();
        }
        #endregion

        #region Properties
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public List<double> ExternalFactorsValues
        {
            get { return _externalFactorsValues; }
            set { _externalFactorsValues = value; }
        }

        public int NrOfExternalFactorsValues
        {
            get { return _externalFactorsValues.Count(); }
        }
        #endregion

        #region ISpecialSerializer
        public void Serialize(Serializer s, bool isLoading)
        {
            //External Factors Id
            var id = this.Id.ToString();
            // The local is handed over as an expression so the serializer can read it when saving
            // or replace it when loading; on load the parsed result is then copied back.
            s.Serialize<string>(() => id, "ExternalFactors_Id");
            if (isLoading)
            {
                this.Id = Guid.Parse(id);
            }

            //External Factors Values
            var factors = this._externalFactorsValues.ToArray();
            s.Serialize<double>(() => factors, "ExternalFactors_ExternalFactorsValues");
            if (isLoading)
            {
                // Loaded values are appended, so any values already in the list stay ahead of
                // them.
                this._externalFactorsValues.AddRange(factors);
            }
        }
        #endregion
    }
}
