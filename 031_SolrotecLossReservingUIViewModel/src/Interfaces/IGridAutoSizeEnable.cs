/*
 * Lets a grid source report whether auto-sizing is enabled.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IGridAutoSizeEnable
    {
        Boolean IsAutoSizeEnabled { get;  }
    }
}
