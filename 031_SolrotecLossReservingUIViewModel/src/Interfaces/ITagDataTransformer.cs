/*
 * Hands the data found under a base tag to a callback, shaped as a scalar, a row or column array,
 * or one of two matrix forms.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface ITagDataTransformer
    {
        void TransformScalar(string baseTag, Action<double> action);

        void TransformRow(string baseTag, Action<double[]> action);

        void TransformColumn(string baseTag, Action<double[]> action);

        void TransformMatrix1(string baseTag, Action<double[,]> action);

        void TransformMatrix2(string baseTag, Action<double[,]> action);
    }
}
