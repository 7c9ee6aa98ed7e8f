/*
 * Base for text-bearing styles: replacing FontStyle moves the cascade handler from the old font to
 * the new one, so font edits surface as CascadedPropertyChanged on this style.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class TextStyle : StyleNotifiableBase
    {
        private FontStyle _fontStyle;

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {

                UnsubscribeCascaded(_fontStyle);
                SetProperty(ref _fontStyle, value);
                SubscribeCascaded(_fontStyle);
            }
        }
    }
}
