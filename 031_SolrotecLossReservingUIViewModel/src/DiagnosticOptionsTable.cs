/*
 * Builds the title for a diagnostic model options table by combining the model name and the source
 * name; all other behaviour is inherited from Table.
 */
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    ///  Diagnostic Options Table
    /// </summary>
    public class DiagnosticOptionsTable : Table
    {
        #region Title

        protected override string InternalTitle
        {
            get
            {
                return
                    string.Format("{0} Model Options – {1}",
                                  GetModelName(), GetSourceName(false));
            }
        }

        #endregion

        #region Constructors

        public DiagnosticOptionsTable()
        {
        }

        #endregion
    }
}
