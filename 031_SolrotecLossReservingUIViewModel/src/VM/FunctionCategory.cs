/*
 * Bit flags grouping functions into categories that can be combined; for example, MostCommon |
 * Array gives 0x05.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    [Flags]
    public enum FunctionCategory
    {
        None = 0,
        MostCommon = 0x01,
        Actuarial  = 0x02,
        Array      = 0x04,
        CashFlow   = 0x08,
        Mathematical = 0x10,
        System     = 0x20,
        /// <summary>
        /// All six bits are set: 0x3F, or 63.
        /// </summary>
        All        = MostCommon | Actuarial | Array | CashFlow | Mathematical | System
    }
}
