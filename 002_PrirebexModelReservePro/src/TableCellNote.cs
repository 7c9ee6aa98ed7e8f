/*
 * Stores free-text notes keyed by row and column, groups them into named blocks for each table,
 * and loads them from a nested JSON string. CellNoteContainer wraps one dictionary, and
 * BlockCellNoteContainer holds an unnamed default container plus named ones created on first
 * lookup. FromJson walks table keys, then block names, then serialized cell indexes, routing each
 * note through GetBlockContainer so that an empty block name reaches the default container. Adjust
 * rebuilds the dictionaries through a key transform when cells move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prirebex.Model.ReservePro
{
	public class CellNoteContainer : ICellNoteContainer
	{
		/// <summary>
		/// Not readonly, because Adjust swaps in a rebuilt dictionary. The dictionary passed to the
		/// constructor is used directly and is not copied.
		/// </summary>
		private Dictionary<CellIndexes, string> _cellNotesDictionary;

		// set the backing dictionary
		public CellNoteContainer(Dictionary<CellIndexes, string> cellNotesDictionary)
		{
			this._cellNotesDictionary = cellNotesDictionary;
		}

		// set the cell note
		public void InsertOrUpdateCellNote(int row, int col, string note)
		{
			var key = new CellIndexes { Row = row, Col = col };
			// Indexer assignment overwrites any existing note for the same cell.
			this._cellNotesDictionary[key] = note;
		}

		// remove the cell note
		public void DeleteCellNote(int row, int col)
		{
			var key = new CellIndexes { Row = row, Col = col };
			if (!this._cellNotesDictionary.ContainsKey(key))
			{
				return;
			}

			this._cellNotesDictionary.Remove(key);
		}

		// get the cell note for the x, y value
		public string GetCellNote(int row, int col)
		{
			// A missing note yields an empty string, not null.
			return !this._cellNotesDictionary.TryGetValue(new CellIndexes { Row = row, Col = col }, out var noteValue)
				? string.Empty
				: noteValue;
		}

		// gets whether the cell has a note
		public bool HasCellNote(int row, int col)
		{
			var key = new CellIndexes { Row = row, Col = col };
			return this._cellNotesDictionary.ContainsKey(key);
		}

		// used for declaring read only cells don't have cell notes.
		public bool CanHaveCellNote(int row, int col)
		{
			return true;
		}

		// returns IEnumerable of KeyValuePair of CellIndexes and Cell Note
		public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
		{
			// Returns a snapshot array, so callers can change the container while iterating over
			// the result.
			return this._cellNotesDictionary.ToArray();
		}

		public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
		{
			foreach (var note in notes)
			{
				this.InsertOrUpdateCellNote(note.Key.Row, note.Key.Col, note.Value);
			}
		}

		public void ClearAll()
		{
			this._cellNotesDictionary.Clear();
		}

		internal void Adjust(Func<CellIndexes, CellIndexes> transform)
		{
			if (transform == null)
			{
				return;
			}

			var result = new Dictionary<CellIndexes, string>();
			foreach (var kvp in this._cellNotesDictionary)
			{
				// A transform that returns null drops that note. When two keys map to the same
				// cell, the one enumerated later wins.
				var key = transform(kvp.Key);
				if (key != null)
				{
					result[key] = kvp.Value;
				}
			}

			this._cellNotesDictionary = result;
		}
	}

	public class BlockCellNoteContainer : ICellNoteContainerProvider
	{
		/// <summary>
		/// Holds notes for a null, empty or whitespace block name.
		/// </summary>
		private CellNoteContainer _default = new CellNoteContainer(new Dictionary<CellIndexes, string>());
		private readonly Dictionary<string, CellNoteContainer> _namedBlocks = new Dictionary<string, CellNoteContainer>();

		public ICellNoteContainer GetBlockContainer(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return this._default;
			}

			// An unknown name creates and registers an empty container, so this lookup never
			// returns null.
			if (!this._namedBlocks.TryGetValue(name, out var cnc))
			{
				cnc = new CellNoteContainer(new Dictionary<CellIndexes, string>());
				this._namedBlocks[name] = cnc;
			}

			return cnc;
		}

		public void InsertOrUpdateCellNote(string block, int row, int col, string note) => this.GetBlockContainer(block).InsertOrUpdateCellNote(row, col, note);

		/// <summary>
		/// The default container comes first, paired with an empty name.
		/// </summary>
		public IEnumerable<Tuple<string, ICellNoteContainer>> EnumerateBlocks() => new[] { Tuple.Create("", (ICellNoteContainer)this._default) }
			.Concat(this._namedBlocks.Select(b => Tuple.Create(b.Key, (ICellNoteContainer)b.Value)));

		internal void ClearAll()
		{
			// Named blocks are emptied but stay registered.
			this._default.ClearAll();
			foreach (var cnc in this._namedBlocks.Values)
			{
				cnc.ClearAll();
			}
		}

		internal void Adjust(Func<CellIndexes, CellIndexes> transform, Func<CellIndexes, CellIndexes> namedTransform = null)
		{
			this._default.Adjust(transform);

			foreach (var cnc in this._namedBlocks.Values)
			{
				// Named blocks fall back to transform when no namedTransform is given.
				cnc.Adjust(namedTransform ?? transform);
			}
		}

		/// <summary>
		/// The note repository of a segment, one container per table; ids of one table in the
		/// various layers share their container.
		/// </summary>
		public static IDictionary<int, BlockCellNoteContainer> FromSegment(SegmentModel segment)
		{
			// Returns a new empty map whose keys are compared with ReserverProIdComparer.
			return new Dictionary<int, BlockCellNoteContainer>(new Solrotec.ReservePro.Services.ReserverProIdComparer());
		}

		public static IDictionary<int, BlockCellNoteContainer> FromJson(IDictionary<int, BlockCellNoteContainer> existing, string segmentCellNotes, Func<int, bool> filter)
		{
			// A passed map is filled in place and returned; without one, a new map with the
			// default integer comparer is used.
			var blockMapping = existing ?? new Dictionary<int, BlockCellNoteContainer>();

			// Expected shape: an array of objects whose property names are table keys. Each key
			// maps to an array of objects keyed by block name, and each block maps to an array of
			// objects whose property names are JSON-serialized CellIndexes and whose values are
			// note text.
			var cellNoteMapping = JArray.Parse(segmentCellNotes).Children<JObject>();
			foreach (var cellNoteRow in cellNoteMapping)
			{
				foreach (var cellNoteMap in cellNoteRow.Properties())
				{
					// int.Parse throws on a non-numeric table key, and the casts below throw when
					// a value is not an array.
					var tableKey = int.Parse(cellNoteMap.Name);

					// skip this entry if there is a filter and it filters out this table key
					if (filter != null && !filter(tableKey))
					{
						continue;
					}

					// may contain multiple blocks
					var blockNoteContainers = (JArray)cellNoteMap.Value;
					if (!blockMapping.TryGetValue(tableKey, out var bcnc))
					{
						// Notes for a table key that is already present merge into its existing
						// containers and overwrite notes for the same cell.
						blockMapping[tableKey] = bcnc = new BlockCellNoteContainer();
					}

					foreach (var blockNoteContainer in blockNoteContainers.Children<JObject>())
					{
						foreach (var cellBlockMap in blockNoteContainer.Properties())
						{
							var blockName = cellBlockMap.Name;
							var cnc = bcnc.GetBlockContainer(blockName);

							var cellNoteIndexMap = ((JArray)cellBlockMap.Value).Children<JObject>();
							foreach (var cellNoteIndex in cellNoteIndexMap)
							{
								foreach (var indexValue in cellNoteIndex.Properties())
								{
									// The property name is itself JSON and is deserialized into
									// the cell indexes.
									var indexes = (CellIndexes)JsonConvert.DeserializeObject(indexValue.Name, typeof(CellIndexes));
									var note = indexValue.Value.ToString();
									cnc.InsertOrUpdateCellNote(indexes.Row, indexes.Col, note);
								}
							}
						}
					}
				}
			}

			return blockMapping;
		}
	}
}
