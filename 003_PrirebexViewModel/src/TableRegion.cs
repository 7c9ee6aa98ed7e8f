/*
 * Plain value holders for a single cell position and a rectangular cell range, given by top,
 * bottom, left and right edges.
 */
namespace Prirebex.ViewModel
{
	public struct CellPosition
	{
		public int Row;

		public int Column;

		public override string ToString()
		{
			// The doubled braces produce literal braces around the row and column values.
			return string.Format("CellPosition {{Row={0}, Column={1}}}", Row, Column);
		}
	}

	public class CellRegion
	{
		public int Top { get; set; }

		public int Bottom { get; set; }

		public int Left { get; set; }

		public int Right { get; set; }
	}
}
