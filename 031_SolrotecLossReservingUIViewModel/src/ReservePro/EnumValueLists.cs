/*
 * Parameterless subclasses that each fix EnumValueCollection to one enum type, so they can be
 * created wherever a parameterless constructor is needed and then enumerate that enum's values.
 * The classes differ only in the enum type passed to the base constructor.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class StatEnumValueCollection : EnumValueCollection
    {
        public StatEnumValueCollection()
            : base(typeof(Prirebex.Model.Interface.StatTypeEnum))
        {
        }
    }

    public class WeightEnumValueCollection : EnumValueCollection
    {
        public WeightEnumValueCollection()
            : base(typeof(Prirebex.Model.Interface.StatWeightEnum))
        {
        }
    }

    public class CurveTypeEnumValueCollection : EnumValueCollection
    {
        public CurveTypeEnumValueCollection()
            : base(typeof(global::Solrotec.ReservePro.ObjectModel.CurveTypeEnum))
        {
        }
    }

    public class InputTypeEnumValueCollection : EnumValueCollection
    {
        public InputTypeEnumValueCollection()
            : base(typeof(global::Solrotec.ReservePro.ObjectModel.InputTypeEnum))
        {
        }
    }
}
