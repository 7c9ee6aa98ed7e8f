/*
 * Holds the user's tail-factor settings: whether tail distribution is enabled, the number of tail
 * extrapolation periods and the number of adjustment nodes. A change to any of them makes the GLM
 * reinitialize its tail parameterization with all three values, then rebuild its tail string. The
 * calls are always made in that order. String wrappers feed text boxes: they show nothing while
 * the feature is disabled, and they fall back to the minimum of 2 when the text is not an integer.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System.Diagnostics.CodeAnalysis;
    using SyvaLio;
    using Belnevan.Client.Common;
    using Prism.Mvvm;
    using System.ComponentModel.DataAnnotations;

    public class GlmTailFactorAssumptions : BindableBase, ISpecialSerializer
    {
        private const int MinimumPeriodsOfTailExtrapolation = 2;
        private const int MinimumNumberOfAdustmentNodes = 2;
        private readonly GLM _glm;
        private bool _enableTFDist;
        private int _periodsOfTailExtrapolation;
        private int _numberOfAdjustmentNodes;
        private string _lastDataError;

        public GlmTailFactorAssumptions(GLM glm)
        {
            _glm = glm;

            _enableTFDist = false;
            // Both counts start at their minimum of 2 and the feature starts disabled.
            _periodsOfTailExtrapolation = MinimumPeriodsOfTailExtrapolation;
            _numberOfAdjustmentNodes = MinimumNumberOfAdustmentNodes;
        }

        public bool EnableTFDist
        {
            get
            {
                return _enableTFDist;

            }
            set
            {
                // Setting the same value returns early, so the GLM is not reinitialized
                // needlessly.
                if (_enableTFDist == value)
                {
                    return;
                }
                _enableTFDist = value;
                RaisePropertyChanged();
                // The text properties depend on the flag, so they are re-announced when it
                // changes.
                RaisePropertyChanged(nameof(PeriodsOfTailExtrapolationAsString));
                RaisePropertyChanged(nameof(NumberOfAdjustmentNodesAsString));
                // All three current values go to the GLM, so the order in which settings change
                // does not matter to it.
                _glm.InitializeGlmTailParameterization(_enableTFDist, _periodsOfTailExtrapolation, _numberOfAdjustmentNodes);
                _glm.SetTailParameterizationGlmString(_enableTFDist);
            }
        }
        public int PeriodsOfTailExtrapolation
        {
            get
            {
                return _periodsOfTailExtrapolation;
            }
            set
            {
                if (_periodsOfTailExtrapolation == value)
                {
                    return;
                }
                _periodsOfTailExtrapolation = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PeriodsOfTailExtrapolationAsString));
                _glm.InitializeGlmTailParameterization(_enableTFDist, _periodsOfTailExtrapolation, _numberOfAdjustmentNodes);
                _glm.SetTailParameterizationGlmString(_enableTFDist);
            }
        }
        public string PeriodsOfTailExtrapolationAsString
        {
            get
            {
                // While the feature is disabled the text box shows an empty string instead of the
                // count.
                return !_enableTFDist ? string.Empty : _periodsOfTailExtrapolation.ToString();
            }
            set
            {
                int ires = 0;
                // Any parsed integer, zero or negative included, is passed on unchanged.
                if (int.TryParse(value, out ires))
                {
                    this.PeriodsOfTailExtrapolation = ires;
                }
                else
                {
                    // Text that does not parse, including empty text, resets the count to the
                    // minimum, which may itself trigger a GLM update.
                    this.PeriodsOfTailExtrapolation = MinimumPeriodsOfTailExtrapolation;
                }
            }
        }
        public int NumberOfAdjustmentNodes
        {
            get
            {
                return _numberOfAdjustmentNodes;
            }
            set
            {
                if (_numberOfAdjustmentNodes == value)
                {
                    return;
                }
                _numberOfAdjustmentNodes = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(NumberOfAdjustmentNodesAsString));
                _glm.InitializeGlmTailParameterization(_enableTFDist, _periodsOfTailExtrapolation, _numberOfAdjustmentNodes);
                _glm.SetTailParameterizationGlmString(_enableTFDist);
            }
        }
        public string NumberOfAdjustmentNodesAsString
        {
            get
            {
                return !_enableTFDist ? string.Empty : _numberOfAdjustmentNodes.ToString();
            }
            set
            {
                int ires = 0;
                if (int.TryParse(value, out ires))
                {
                    NumberOfAdjustmentNodes = ires;
                }
                else
                {
                    // As with the tail periods, unparsable text falls back to the minimum node
                    // count.
                    NumberOfAdjustmentNodes = MinimumNumberOfAdustmentNodes;
                }
            }
        }

        public string LastDataError
        {
            get { return _lastDataError; }
            set
            {
                if (_lastDataError == value)
                {
                    return;
                }
                _lastDataError = value;

                RaisePropertyChanged();
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void Serialize(Serializer serializer, bool isLoading)
        {
            // Loading goes through the property setters. Each loaded value that differs from the
            // current one reinitializes the GLM.
            serializer.Serialize(() => EnableTFDist);
            serializer.Serialize(() => PeriodsOfTailExtrapolation);
            serializer.Serialize(() => NumberOfAdjustmentNodes);
        }

        public void SetToDefaultValues()
        {
            // Each assignment below reaches the GLM only when it changes the value.
            EnableTFDist = false;
            PeriodsOfTailExtrapolation = MinimumPeriodsOfTailExtrapolation;
            NumberOfAdjustmentNodes = MinimumNumberOfAdustmentNodes;
        }
    }
}
