/*
 * Pairs a source object with the operation that folds it in.
 */
namespace Prirebex.Model.SegmentMath
{
  public struct TableCalculationItem<TSource> where TSource :class
  {
    public TSource Source { get; set; }

    public SegmentOperation Operation { get; set; }
  }
}
