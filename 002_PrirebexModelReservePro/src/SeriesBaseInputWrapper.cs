/*
 * Adapts an input model to a series base. Count comes from its cumulative series, title and RPID
 * from its catalog reference, and number format from the optional override or else the target. The
 * target can be replaced after construction.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.Model.ReservePro {
	class SeriesBaseInputWrapper : ISeriesBase, IFormatStringProvider, ISupportRPID, ISupportLiveWeights {
		private IInputModel _target;
		private Func<IEnumerable<double>> _initializer;
		private IFormatStringProvider _formatOverride;
		private bool? _isReadOnly;

		public SeriesBaseInputWrapper(IInputModel target, Func<IEnumerable<double>> initializer, IFormatStringProvider formatOverride = null) {
			_target = target;
			_initializer = initializer;
			_formatOverride = formatOverride;
		}

		public int GetCount() => _target.Cumulative.GetCount();

		/// <summary>
		/// Forwards the weight change only when the target implements live weights; otherwise it
		/// does nothing.
		/// </summary>
		public void UpdateWeight(int id1, int id2, int row, double value) {
			(_target as ISupportLiveWeights)?.UpdateWeight(id1, id2, row, value);
		}

		/// <summary>
		/// Once a value is set, it overrides the target's flag. Until then, the target's flag is
		/// read.
		/// </summary>
		public bool IsReadOnly { get => _isReadOnly ?? _target.IsReadOnly; set => _isReadOnly = value; }
		public string NumberFormat => (_formatOverride ?? _target).NumberFormat;
		public string Title => _target.CatalogRef.ShortName;
		/// <summary>
		/// Calls the initializer again on every read. Take trims any extra values, but a shorter
		/// sequence is not padded.
		/// </summary>
		public IEnumerable<double> InitialValues => _initializer().Take(GetCount());
		public IInputModel Target { get => _target; set => _target = value; }

		public int RPID => _target.CatalogRef.RPID;
	}
}
