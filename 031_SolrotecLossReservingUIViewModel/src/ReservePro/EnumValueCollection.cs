/*
 * Enumerates the values of the enum type passed to the constructor, calling Enum.GetValues on each
 * enumeration, which throws if that type is not an enum.
 */
using System;
using System.Collections;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class EnumValueCollection : IEnumerable
    {
        readonly Type m_type;

        public EnumValueCollection(Type type)
        {
            m_type = type;
        }

        public IEnumerator GetEnumerator()
        {
            return GetValues().GetEnumerator();
        }

        private IEnumerable GetValues()
        {
            return Enum.GetValues(m_type);
        }
    }
}
