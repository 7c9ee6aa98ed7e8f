/*
 * Data set summary: an as-of date plus base and development date ranges, each with an optional
 * start and end.
 */
namespace Solrotec.Data.Interfaces
{
	public class DataSetInfo
	{
		public System.DateTime AsOf { get; set; }
		public Range<System.DateTime> Base { get; set; }
		public Range<System.DateTime> Dev { get; set; }
	}

	public struct Range<T>
		where T : struct, System.IComparable<T>
	{
		public T? Start { get; set; }
		public T? End { get; set; }
	}
}
