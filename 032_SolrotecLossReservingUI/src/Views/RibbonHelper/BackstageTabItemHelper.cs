/*
 * Holds a header text and an icon source string for a backstage tab item, and both can be set
 * freely.
 */
namespace Solrotec.LossReserving.UI.Views.RibbonHelper
{
    public class BackstageTabItemHelper
    {
        public string IconSource
        {
            get;
            set;
        }

        public string Header
        {
            get;
            set;
        }

        public BackstageTabItemHelper()
            : base()
        {

        }
    }
}
