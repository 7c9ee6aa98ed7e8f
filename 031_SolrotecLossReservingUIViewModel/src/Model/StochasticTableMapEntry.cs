/*
 * Holds one input slot of a stochastic mapping: its default table id, its chosen table and the
 * catalog id (Rpid) that gets persisted. Setting a non-null Table copies that table's catalog id
 * into Rpid, and Serialized converts Rpid to a decimal string and back.
 */
using Solrotec.LossReserving.UI.ViewModel.Utility;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class StochasticTableMapEntry : ISpecialSerializer
	{
		public int OriginalTableId { get; set; }
		public string FieldName { get; set; }

		public StochasticFieldTypeEnum TableType { get; set; }

		public int Rpid { get; set; }

		private TableRef _table;
		public TableRef Table
		{
			get
			{
				return _table;
			}
			set
			{
				_table = value;
				if (value != null)
				{
					Rpid = value.CatalogItem.CatalogRef.RPID;
				}
			}
		}

		public void Serialize(Serializer serializer, bool isLoading)
		{
			serializer.Serialize(() => Rpid, "Rpid");
		}


		public string Serialized
		{
			get
			{
				return string.Format("{0}", Rpid);
			}

			set
			{
				// An empty string leaves Rpid unchanged, while a non-numeric string makes
				// int.Parse throw.
				if (!string.IsNullOrEmpty(value))
				{
					Rpid = int.Parse(value);
				}
			}
		}

		public void Reset()
		{
			// Rpid goes back to the default id and the field is cleared directly, so a later
			// lookup relinks the slot by that default id.
			Rpid = OriginalTableId;
			_table = null;
		}
	}
}
