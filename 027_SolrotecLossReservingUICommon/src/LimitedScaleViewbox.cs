/*
 * Lays out one child at the size it asks for, then shrinks it uniformly to fit the space offered.
 * The shrinking is done by a ScaleTransform on an internal container visual, with the factor
 * clamped between the child's attached MinScale and 1. Measure gives the child the constraint
 * divided by that minimum, so the child lays itself out for the room it would have at the smallest
 * allowed scale. Arrange applies the same factor from ComputeScaleFactor and reports the scaled
 * size. The child is logically under the decorator but visually under the container, which is the
 * only visual child.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Common
{
    // A viewbox whose scale is limited: the content is never scaled larger than its
    // natural size and never smaller than the minimum scale set on the child.
    // This may cause a user to need to scroll left or right on the application.
    public class LimitedScaleViewbox : Decorator
    {
        /// <summary>
        /// Turning this off makes the minimum scale 1, so the factor is held at 1 and the child is
        /// measured and shown at its natural size; changing it triggers a new measure.
        /// </summary>
        public static readonly DependencyProperty ScaleEnabledProperty =
                DependencyProperty.Register("ScaleEnabled", typeof(bool), typeof(LimitedScaleViewbox), new FrameworkPropertyMetadata(true) { AffectsMeasure = true } );

        /// <summary>
        /// Attached and read from the child, not from the viewbox, so the limit is set on the
        /// content itself; the default lets content shrink almost without bound.
        /// </summary>
        public static readonly DependencyProperty MinScaleProperty =
                     DependencyProperty.RegisterAttached("MinScale", typeof(Double), typeof(LimitedScaleViewbox),
                     new PropertyMetadata(0.001));

        private ContainerVisual _internalVisual;

        #region Internal Properties

        /// <summary>
        /// Created on first use and registered as this element's visual child, so the scale
        /// transform lives on the container and the child keeps its unscaled layout.
        /// </summary>
        private ContainerVisual InternalVisual
        {
            get
            {
                if (_internalVisual == null)
                {
                    _internalVisual = new ContainerVisual();
                    this.AddVisualChild(_internalVisual);
                }
                return _internalVisual;
            }
        }

        /// <summary>
        /// The child is kept as the first and only visual in the container; setting it clears
        /// whatever was there before.
        /// </summary>
        private System.Windows.UIElement InternalChild
        {
            get {
                VisualCollection children = this.InternalVisual.Children;
                if (children.Count == 0)
                    return null;
                return children[0] as System.Windows.UIElement;
            }
            set {
                VisualCollection children = this.InternalVisual.Children;

                if (children.Count != 0) {
                    children.Clear();
                }
                children.Add(value);
            }
        }

        private Transform InternalTransform
        {
            get {
                return this.InternalVisual.Transform;
            }
            set {
                this.InternalVisual.Transform = value;
            }
        }
        #endregion

        #region Overridable Properties

        /// <summary>
        /// The logical child is swapped here while the visual one is swapped in InternalChild;
        /// measure is invalidated because new content needs a new scale. Assigning the current
        /// child again does nothing.
        /// </summary>
        public override UIElement Child {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return InternalChild; }
            set {
                UIElement old = this.InternalChild;
                if (old == value)
                    return;

                this.RemoveLogicalChild(old);
                if (value != null) {
                    this.AddLogicalChild(value);
                }

                this.InternalChild = value;
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Always one, the container, even with no child, which is why GetVisualChild creates it on
        /// demand.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get {
                return 1;
            }
        }

        /// <summary>
        /// With no child this yields nothing rather than a single null entry.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get {
                if (this.InternalChild == null) {
                    return EmptyEnumerator.Instance;
                }
                return new SingleChildEnumerator(this.InternalChild);
            }
        }

        public bool ScaleEnabled
        {
            get {
                return (bool)this.GetValue(ScaleEnabledProperty);
            }
            set {
                this.SetValue(ScaleEnabledProperty, value);
            }
        }

        #endregion
        #region Constructor

        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public LimitedScaleViewbox() { }

        #endregion
        #region Public Static Methods

        /// <summary>
        /// Sets a minimum viewbox scaling factor to use
        /// when in scaling down mode.
        /// </summary>
        /// <param name="element">UIElement to modify</param>
        /// <param name="value">0-1: 0% to 100%</param>
        public static void SetMinScale(DependencyObject element, double value)
        {
            element.SetValue(MinScaleProperty, value);
        }

        /// <summary>
        /// Gets the minimum viewbox scaling factor to use
        /// when in scaling down mode.
        /// </summary>
        /// <param name="element">UIElement to modify</param>
        /// <returns>0-1: 0% to 100%</returns>
        public static double GetMinScale(DependencyObject element)
        {
            return (double)element.GetValue(MinScaleProperty);
        }

        #endregion
        #region Overrides

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return this.InternalVisual;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = this.InternalChild;
            Size size = new Size();
            
            if (child != null) {

                // A minimum of 1, through the clamp in ComputeScaleFactor, holds the factor at
                // exactly 1.
                double minScale = this.ScaleEnabled ? LimitedScaleViewbox.GetMinScale(this.InternalChild) : 1;
                // The child is offered the room it would fill at the minimum scale: a 500 wide
                // constraint with MinScale 0.5 lets it measure against 1000. An infinite
                // constraint stays infinite.
                Size availableSize = new Size(constraint.Width / minScale, constraint.Height / minScale);
                child.Measure(availableSize);
                Size unscaledChildSize = child.DesiredSize;
                // Example: that child asking for 800 wide, with unbounded height, gets 500/800 =
                // 0.625, so the reported width is 500.
                Size scale = ComputeScaleFactor(constraint, unscaledChildSize, minScale);

                size.Width = scale.Width * unscaledChildSize.Width;
                size.Height = scale.Height * unscaledChildSize.Height; ;
            }
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElement child = this.InternalChild;
            if (child != null) {

                Size size = child.DesiredSize;
                Size scale = ComputeScaleFactor(arrangeSize, size, this.ScaleEnabled ? LimitedScaleViewbox.GetMinScale(this.InternalChild) : 1);
                // The scale goes on the container, not the child, so the child is arranged at its
                // full desired size at the origin and only its rendering shrinks.
                this.InternalTransform = new ScaleTransform(scale.Width, scale.Height);
                child.Arrange(new Rect(new Point(), child.DesiredSize));

                // Returning the scaled size rather than the offered size lets the parent see any
                // overflow when the factor was held at the minimum.
                arrangeSize.Width = scale.Width * size.Width;
                arrangeSize.Height = scale.Height * size.Height;
            }
            return arrangeSize;
        }

        #endregion
        #region Internal Static Methods

        internal static Size ComputeScaleFactor(Size availableSize, Size contentSize, double minScale)
        {
            double widthFactor = 1;
            double heightFactor = 1;
            // With neither side bounded both factors stay 1, so unbounded content is left
            // unscaled.
            bool isConstrainedWidth = !double.IsPositiveInfinity(availableSize.Width);
            bool isConstrainedHeight = !double.IsPositiveInfinity(availableSize.Height);
            if (isConstrainedWidth || isConstrainedHeight)
            {
                // Content under the threshold gets factor 0, which the minimum clamp below then
                // raises to minScale.
                widthFactor = ((contentSize.Width < 0.00000000000003) ? 0.0 : (availableSize.Width / contentSize.Width));
                heightFactor = ((contentSize.Height < 0.00000000000003) ? 0.0 : (availableSize.Height / contentSize.Height));
                // An unbounded side copies the bounded side's factor; with both bounded the
                // smaller wins, keeping the aspect ratio. Either way the two factors are equal
                // from here on, so testing widthFactor alone is enough.
                if (!isConstrainedWidth)
                {
                    widthFactor = heightFactor;
                }
                else if (!isConstrainedHeight)
                {
                    heightFactor = widthFactor;
                }
                else
                {
                    double minFactor = ((widthFactor < heightFactor) ? widthFactor : heightFactor);
                    heightFactor = minFactor;
                    widthFactor = minFactor;
                }

                // Example: 600x400 available for 1200x400 content gives 0.5; with minScale 0.75 it
                // becomes 0.75, leaving the content 900 wide in 600. A factor above 1 is cut to 1,
                // so content is never enlarged.
                if (widthFactor < minScale)
                {
                    widthFactor = heightFactor = minScale;
                }
                else if (widthFactor > 1.0)
                {
                    widthFactor = heightFactor = 1.0;
                }
            }
            return new Size(widthFactor, heightFactor);
        }

        #endregion
    }

    /// <summary>
    /// A shared instance that is empty from the start; reading Current throws.
    /// </summary>
    public class EmptyEnumerator : IEnumerator
    {
        private EmptyEnumerator()
        {
        }

        public static readonly IEnumerator Instance = new EmptyEnumerator();

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }

        public object Current {
            get { throw new InvalidOperationException(); }
        }
    }

    public class SingleChildEnumerator : IEnumerator
    {
        internal SingleChildEnumerator(object child) {
            this._child = child;
            this._count = (child == null) ? 0 : 1;
        }

        /// <summary>
        /// The index starts at -1, so the first call moves to 0 and succeeds only when there is a
        /// child; later calls run past the count.
        /// </summary>
        bool IEnumerator.MoveNext() {
            this._index++;
            return this._index < this._count;
        }

        void IEnumerator.Reset() {
            this._index = -1;
        }

        /// <summary>
        /// Returns null outside position 0 instead of throwing.
        /// </summary>
        Object IEnumerator.Current {
            get {
                if (this._index != 0) {
                    return null;
                } else {
                    return this._child;
                }
            }
        }

        private int             _count;
        private int             _index = -1;
        private object          _child;
    }
}
