/*
 * Tests for moving cell notes when a segment's shape changes, and for merging notes read from
 * JSON. The theory builds a ShapeChangeIndexMapper over five annual exposure periods and five
 * ages, then checks where a triangle cell lands or that it is dropped. The fact merges a JSON note
 * list into an existing dictionary of BlockCellNoteContainer keyed by table id.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Xunit;

namespace Prirebex.Model.ReservePro.Tests
{
    public class CellNoteTests
    {
        /// <summary>
        /// Five annual exposure periods ending 2015 to 2019 valued at December 2019: the latest
        /// period has reached one development age, the oldest five.
        /// </summary>
        private static ShapeChangeIndexMapper Mapper(int shift, bool ignoreFirst)
        {
            var exposures = new Lazy<ExposureAxis>(() => new ExposureAxis("Accident", 2015, 12, 2019, 12, 12, 5));
            var ages = new Lazy<DevelopmentAxis>(() => new DevelopmentAxis("Months", 12, 12, 60));
            // The adjusted development axis is a lazy that yields null, so only the exposure and
            // age axes take part in the mapping.
            return new ShapeChangeIndexMapper(shift, ignoreFirst, exposures, ages, new Lazy<AdjustedDevelopmentAxis>(() => null));
        }

        /// <summary>
        /// Read each case as (row, col) to (new row, new col). With no shift, (4,0) stays put and
        /// (4,1) is dropped because it lies past the latest diagonal. With shift 1, (2,1) moves
        /// down to (3,1), while (3,1) and (4,0) would land past the triangle. With shift -1 and
        /// ignoreFirst, (2,2) moves up to (1,2), (0,3) keeps its place and (1,0) is dropped.
        /// </summary>
        [Theory]
        [InlineData(0, false, 4, 0, 4, 0)]
        [InlineData(0, false, 4, 1, -1, -1)]
        [InlineData(1, false, 2, 1, 3, 1)]
        [InlineData(1, false, 3, 1, -1, -1)]
        [InlineData(1, false, 4, 0, -1, -1)]
        [InlineData(-1, true, 0, 3, 0, 3)]
        [InlineData(-1, true, 1, 0, -1, -1)]
        [InlineData(-1, true, 2, 2, 1, 2)]
        public void Triangle_notes_follow_their_exposure_period_and_drop_outside_the_triangle(int shift, bool ignoreFirst, int row, int col, int newRow, int newCol)
        {
            var moved = Mapper(shift, ignoreFirst).Triangle(new CellIndexes { Row = row, Col = col });

            // A dropped note comes back as null and is mapped to -1, so both outcomes fit one pair
            // of expectations.
            Assert.Equal(newRow, moved?.Row ?? -1);
            Assert.Equal(newCol, moved?.Col ?? -1);
        }

        [Fact]
        public void Notes_from_json_merge_into_the_existing_containers_and_replace_a_note_on_the_same_cell()
        {
            var existing = new Dictionary<int, BlockCellNoteContainer> { [7] = new BlockCellNoteContainer() };
            existing[7].InsertOrUpdateCellNote("Selected", 0, 1, "old");
            existing[7].InsertOrUpdateCellNote("Selected", 0, 2, "kept");
            // The outer array holds objects keyed by table id. Each holds a list of objects keyed
            // by block name, whose values are lists mapping a JSON-encoded cell index to the note
            // text. Table 8 uses an empty block name.
            const string json = "[{\"7\":[{\"Selected\":[{\"{\\\"Row\\\":0,\\\"Col\\\":1}\":\"new\"}]}]},{\"8\":[{\"\":[{\"{\\\"Row\\\":1,\\\"Col\\\":0}\":\"other\"}]}]}]";

            // The filter admits only table 7, so the entry for table 8 is skipped rather than
            // added.
            var result = BlockCellNoteContainer.FromJson(existing, json, id => id == 7);

            // Merging works in place: the same dictionary comes back, the note at (0,1) is
            // overwritten and the note at (0,2) is left alone.
            Assert.Same(existing, result);
            Assert.Equal("new", result[7].GetBlockContainer("Selected").GetCellNote(0, 1));
            Assert.Equal("kept", result[7].GetBlockContainer("Selected").GetCellNote(0, 2));
            Assert.False(result.ContainsKey(8));
        }
    }
}
