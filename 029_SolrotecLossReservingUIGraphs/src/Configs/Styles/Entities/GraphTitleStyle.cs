/*
 * Title style: a visibility flag on top of the font settings inherited from TextStyle.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class GraphTitleStyle : TextStyle
    {
        private bool _visible;

        public bool Visible
        {
            get { return _visible; }
            set { SetProperty(ref _visible, value); }
        }

        /// <summary>
        /// Clones the font too, so the copy's FontStyle can change without affecting this one.
        /// </summary>
        public GraphTitleStyle Clone()
        {
            return new GraphTitleStyle { Visible = Visible, FontStyle = FontStyle.Clone()};
        }

        public static GraphTitleStyle Default = new GraphTitleStyle
        {
            Visible = true,
            FontStyle = FontStyle.Default
        };
    }
}
