using System.Windows;

namespace Solrotec.LossReserving.UI.Views.TFA
{
    /// <summary>
    /// Represents a (where needed in future, possibly affine) transformation from point-space
    /// to point-space.
    /// </summary>
    public interface ICurveTransform
    {
        Point Transform(Point original);
        /// <summary>
        /// Should undo Transform, so that ReverseTransform(Transform(p)) gives p back.
        /// </summary>
        Point ReverseTransform(Point transformed);
    }
}
