namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Describes an object that encapsulates another value, and can assume that value is not assigned.
    /// Useful for dealing with loss library misconception that any numeric value is assigned, no value = 0.
    /// </summary>
    public interface IValueObject<T>
    {
        /// <summary>
        /// Value is meaningful only while HasValue is true.
        /// </summary>
        T Value { get; set; }
        bool HasValue { get; }
    }
}
