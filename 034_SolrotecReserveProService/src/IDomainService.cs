using System.Collections.Generic;
using Solrotec.ReservePro.Service.Domain;

namespace Solrotec.ReservePro.Service
{
    /// <summary>
    /// Supplies the menu entries that 033's test view loads through UiAsynchUtil.
    /// </summary>
    public interface IDomainService
    {
        IList<Level1_MenuItem> GetMenuList();
    }
}
