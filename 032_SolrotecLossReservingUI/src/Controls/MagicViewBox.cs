/*
 * Sizes a content panel from the size of a master panel, enlarging it when the master is small.
 * The template must supply both panels; OnApplyTemplate binds ContentWidth and ContentHeight to
 * the master panel's actual size. Each change to either property recomputes the content panel's
 * Width and Height from one multiplier based on the smaller of the two dimensions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// A content control that scales up its content panel when the master panel is small.
    /// </summary>
    [TemplatePart(Name = PART_MasterPanel, Type = typeof(Panel))]
    [TemplatePart(Name = PART_ContentPanel, Type = typeof(Panel))]
    public class MagicViewBox : ContentControl
    {
        /// <summary>
        /// Names the template parts looked up in OnApplyTemplate; the TemplatePart attributes
        /// advertise the same names to tools.
        /// </summary>
        private const string PART_MasterPanel = "MasterPanel", PART_ContentPanel = "ContentPanel";

        private Panel _masterPanel, _contentPanel;

        private static readonly double BaseMultiplier, LowerDimensionThreshold, UpperDimensionThreshold;

        /// <summary>
        /// Both default to NaN, and every change runs UpdateContentDimensions through the static
        /// callbacks.
        /// </summary>
        public static readonly DependencyProperty
            ContentWidthProperty = DependencyProperty.Register("ContentWidth", typeof(double), typeof(MagicViewBox), new PropertyMetadata(double.NaN, OnContentWidthChanged)),
            ContentHeightProperty = DependencyProperty.Register("ContentHeight", typeof(double), typeof(MagicViewBox), new PropertyMetadata(double.NaN, OnContentHeightChanged));

        static MagicViewBox()
        {
            BaseMultiplier = 1.5;
            LowerDimensionThreshold = 300;
            UpperDimensionThreshold = 400;
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MagicViewBox), new FrameworkPropertyMetadata(typeof(MagicViewBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._masterPanel = this.GetTemplateChild(PART_MasterPanel) as Panel;
            this._contentPanel = this.GetTemplateChild(PART_ContentPanel) as Panel;

            if (this._masterPanel == null)
            {
                // A template without either named Panel fails at apply time rather than laying out
                // wrongly.
                throw new NotImplementedException("Template Part PART_MasterPanel is required for MagicViewBox.");
            }

            if (this._contentPanel == null)
            {
                throw new NotImplementedException("Template Part PART_ContentPanel is required for MagicViewBox.");
            }

            // The bindings read from the master panel, so every layout pass that changes its
            // actual size pushes new values into ContentHeight and ContentWidth.
            this.SetBinding(ContentHeightProperty, new Binding { Source = this._masterPanel, Path = new PropertyPath(ActualHeightProperty) });
            this.SetBinding(ContentWidthProperty, new Binding { Source = this._masterPanel, Path = new PropertyPath(ActualWidthProperty) });
        }

        private void UpdateContentDimensions()
        {
            // While one dimension is still NaN, Math.Min yields NaN and the multiplier is NaN, so
            // the panel's Width and Height become NaN (automatic sizing) until both bound values
            // have arrived.
            var m = this.GetMultiplier(Math.Min(this.ContentWidth, this.ContentHeight));
            this._contentPanel.Width = this.ContentWidth * m;
            this._contentPanel.Height = this.ContentHeight * m;
        }

        private double GetMultiplier(double baseValue)
        {
            // With a smaller side of 200 the result is 400 / 200 * 1.5 = 3, so a 200 by 300 master
            // gives a 600 by 900 content panel; a smaller side of exactly 400 gives 1.5, anything
            // above 400 gives 1, and zero gives 1, which avoids dividing by zero.
            return baseValue > UpperDimensionThreshold || baseValue == 0 ? 1 : UpperDimensionThreshold / baseValue * BaseMultiplier;
        }

        #region Properties

        public double ContentWidth
        {
            get => (double)this.GetValue(ContentWidthProperty);
            set => this.SetValue(ContentWidthProperty, value);
        }

        private static void OnContentWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MagicViewBox)d).OnContentWidthChanged(e);
        }

        /// <summary>
        /// Virtual so that a derived control can react to the width change, or replace the resize.
        /// </summary>
        protected virtual void OnContentWidthChanged(DependencyPropertyChangedEventArgs e)
        {
            this.UpdateContentDimensions();
        }

        public double ContentHeight
        {
            get => (double)this.GetValue(ContentHeightProperty);
            set => this.SetValue(ContentHeightProperty, value);
        }

        private static void OnContentHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MagicViewBox)d).OnContentHeightChanged(e);
        }

        protected virtual void OnContentHeightChanged(DependencyPropertyChangedEventArgs e)
        {
            this.UpdateContentDimensions();
        }

        #endregion
    }
}
