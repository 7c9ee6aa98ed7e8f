/*
 * A disposable handle that exposes a lockable Model and is covariant in the model type.
 */
using System;
using Prirebex.Model.Interface;

namespace Prirebex.Model
{
    public interface ILazyLock<out T> : IDisposable where T : ILockable
    {
        T Model { get; }
    }
}
