using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// An exhibit by its display id and exhibit type; two are equal when both match, so it can
    /// key the per-exhibit settings of the project.
    /// </summary>
    public class ExhibitTypeExhibit : IEquatable<ExhibitTypeExhibit>
    {
        public int Rpid { get; set; }

        public ExhibitType ExhibitType { get; set; }

        public bool Equals(ExhibitTypeExhibit other)
        {
            return other != null && Rpid == other.Rpid && ExhibitType == other.ExhibitType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ExhibitTypeExhibit);
        }

        public override int GetHashCode()
        {
            return (Rpid * 397) ^ (int)ExhibitType;
        }
    }

    /// <summary>
    /// An exhibit as the exhibit lists show it: its display id, type and name.
    /// </summary>
    public class ExhibitDescriptionData : ExhibitTypeExhibit
    {
        public string ExhibitName { get; set; }
    }
}
