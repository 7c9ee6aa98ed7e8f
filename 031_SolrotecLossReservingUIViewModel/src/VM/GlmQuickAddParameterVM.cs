/*
 * Builds a parameter token for a single column straight from a graph source and column index, with
 * no validation and no change notification. The name defaults to the index text and the column
 * range covers only that index, so ExposurePeriod with index 4 and the default LevelConstant
 * yields "a4_1_4:4". Name and option can be changed before ParameterString is read.
 */
using System.Globalization;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class GlmQuickAddParameterVM
    {
        public GlmQuickAddParameterVM(GlmGraphSource graphSource, int index)
        {
            this.GlmGraphSource = graphSource;
            // Start and end are both the given index, so the range always covers a single column.
            this.GlmColumnsRange = new GlmColumnsRange(index, index);

            _name = index.ToString();
            _glmAddParameterOption = GlmAddParameterOption.LevelConstant;
        }

        #region public interface

        public GlmGraphSource GlmGraphSource { get; private set; }

        public GlmColumnsRange GlmColumnsRange { get; private set; }


        public string Name
        {
            get => _name;
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
            }
        }


        public GlmAddParameterOption GlmAddParameterOption
        {
            get => _glmAddParameterOption;
            set
            {
                if (_glmAddParameterOption == value)
                {
                    return;
                }

                _glmAddParameterOption = value;
            }
        }


        public string ParameterString => BuildParameterString();

        #endregion

        #region private methods

        private string BuildParameterString()
        {
            // The range numbers are formatted with the invariant culture. There is no shift suffix
            // and no period range.
            return MapChartSource(this.GlmGraphSource) +
                   Name +
                   "_" +
                   MapAddParameterOption(this.GlmAddParameterOption) +
                   "_" +
                   this.GlmColumnsRange.StartIndex.ToString(CultureInfo.InvariantCulture) +
                   ":" +
                   this.GlmColumnsRange.EndIndex.ToString(CultureInfo.InvariantCulture);
        }

        private string MapChartSource(GlmGraphSource graphSource)
        {
            // There is no "p" prefix here because period ranges are never specified.
            if (graphSource == GlmGraphSource.ExposurePeriod)
            {
                return "a";
            }
            else if (graphSource == GlmGraphSource.DevelopmentPeriod)
            {
                return "b";
            }
            else
            {
                return "c";
            }
        }

        private string MapAddParameterOption(GlmAddParameterOption glmAddParameterOption)
        {
            // Codes depend only on the option, not on the graph source: LevelConstant "1", Index
            // "k", IndexSquared "j", anything else "m".
            if (glmAddParameterOption == GlmAddParameterOption.LevelConstant)
            {
                return "1";
            }
            else if (glmAddParameterOption == GlmAddParameterOption.Index)
            {
                return "k";
            }
            else if (glmAddParameterOption == GlmAddParameterOption.IndexSquared)
            {
                return "j";
            }
            else
            {
                return "m";
            }
        }

        #endregion

        #region private fields

        private string _name;
        private GlmAddParameterOption _glmAddParameterOption;

        #endregion
    }
}
