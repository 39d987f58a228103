using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PremiumPlugInTemplate.Controls
{
    /// <summary>
    /// Implements a double Slider that is used to select a range.
    /// </summary>
    public class DoubleSlider : Control
    {
        // Lower slider parts.
        private Slider _lowerSlider;

        // Upper slider parts.
        private Slider _upperSlider;

        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty LowerValueProperty;
        public static readonly DependencyProperty UpperValueProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty SelectedRangeMarginProperty;
        public static readonly DependencyProperty SelectedRangeWidthProperty;

        static DoubleSlider()
        {
            MinimumProperty = DependencyProperty.Register("Minimum", typeof (double), typeof (DoubleSlider));
            LowerValueProperty = DependencyProperty.Register("LowerValue", typeof (double), typeof (DoubleSlider));
            UpperValueProperty = DependencyProperty.Register("UpperValue", typeof (double), typeof (DoubleSlider));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof (double), typeof (DoubleSlider));
            // The property is registered as "SelectedRangeMarginValue", so template bindings must
            // use that name.
            SelectedRangeMarginProperty = DependencyProperty.Register("SelectedRangeMarginValue", typeof (Thickness),
                typeof (DoubleSlider));
            SelectedRangeWidthProperty = DependencyProperty.Register("SelectedRangeWidth", typeof (double),
                typeof (DoubleSlider), new UIPropertyMetadata((double) 0));

            // Override DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DoubleSlider),
                new FrameworkPropertyMetadata(typeof (DoubleSlider)));
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DoubleSlider()
        {
            // The template parts only exist once the control has loaded, so they are looked up
            // here.
            Loaded += Slider_Loaded;
        }

        /// <summary>
        /// Find parts from template and wire up event handlers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
       
            // Find parts.
            var template = Template;
            // Without a template the thumbs are never wired, but the values are still validated
            // and the margin is still set.
            if (template != null)
            {
                _lowerSlider = template.FindName("LowerSlider", this) as Slider;
                _upperSlider = template.FindName("UpperSlider", this) as Slider;


                // Wire up events.
                if (_lowerSlider != null)
                {
                    _lowerSlider.ValueChanged += LowerSlider_ValueChanged;
                }

                if (_upperSlider != null)
                {
                    _upperSlider.ValueChanged += UpperSlider_ValueChanged;
                }
            }

            // Validation runs first so the margin is computed from clamped values.
            ValueValidation();
            SetRangeMargin();
        }


        /// <summary>
        /// Event handler for lower slider value change.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes made before Loaded are ignored, because Slider_Loaded validates the values
            // and lays them out once anyway.
            if (IsLoaded)
            {
                ValueValidation();
                // Moving the lower thumb past the upper one drags the upper value along, which
                // keeps LowerValue <= UpperValue.
                UpperValue = Math.Max(UpperValue, LowerValue);
                SetRangeMargin();
            }
        }

        /// <summary>
        /// Event handler for upper slider value change.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                ValueValidation();
                // This mirrors the lower handler: moving the upper thumb below the lower one pulls
                // the lower value down.
                LowerValue = Math.Min(UpperValue, LowerValue);
                SetRangeMargin();
            }
        }

        /// <summary>
        /// Sets the margin for the light blue selectable range.
        /// </summary>
        private void SetRangeMargin()
        {
            // This equals factor*(UpperValue - LowerValue), because the 10 px offsets cancel.
            SelectedRangeWidth = SelectedRangeMax - SelectedRangeMin;

            // 20 px of the width is reserved for the thumbs, 10 px on each side. For example,
            // Width 220, Minimum 0 and Maximum 100 give a factor of 2 px per unit; LowerValue 25
            // then gives left 40, and UpperValue 75 gives right 220-20-150-10 = 40. Width must be
            // set explicitly, because an automatic Width (NaN) makes the margins NaN. Maximum
            // equal to Minimum divides by zero and gives Infinity or NaN.
            var factor = (Width - 20)/(Maximum - Minimum);

            var right = Width - 20 - factor*(UpperValue - Minimum) - 10;

            var left = factor*(LowerValue - Minimum) - 10;

            SelectedRangeMarginValue = new Thickness(left, 0, right, 0);
        }


        /// <summary>
        /// Validate Lower and Higher to ensure they are within the correct min and max values.
        /// </summary>
        private void ValueValidation()
        {
            // Zero is treated as unset: an upper value of 0 becomes Maximum and a lower value of 0
            // becomes Minimum, even when 0 lies inside the range.
            UpperValue = (UpperValue == 0) ? Maximum : UpperValue;
            LowerValue = (LowerValue == 0) ? Minimum : LowerValue;

            // This step only clamps to the bounds. The order of the two thumbs is kept by the
            // ValueChanged handlers.
            LowerValue = LowerValue < Minimum ? Minimum : LowerValue;
            LowerValue = LowerValue > Maximum ? Maximum : LowerValue;

            UpperValue = UpperValue < Minimum ? Minimum : UpperValue;
            UpperValue = UpperValue > Maximum ? Maximum : UpperValue;
        }


        /// <summary>
        /// Gets or sets Lower Minimum Value.
        /// </summary>
        public double Minimum
        {
            get { return (double) GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets Lower thumb value.
        /// </summary>
        public double LowerValue
        {
            get { return (double) GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets Upped Thumb Value.
        /// </summary>
        public double UpperValue
        {
            get { return (double) GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets Upper maximum value.
        /// </summary>
        public double Maximum
        {
            get { return (double) GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets the Minimum Selected Range relative to start of slider.
        /// </summary>
        public double SelectedRangeMin
        {
            get
            {
                // This uses the same formula as the left edge in SetRangeMargin, so both must
                // change together.
                var factor = (Width - 20)/(Maximum - Minimum);
                var left = factor*(LowerValue - Minimum) - 10;
                return left;
            }
        }

        /// <summary>
        /// Gets the Maximum Selected Range relative to start of slider.
        /// </summary>
        public double SelectedRangeMax
        {
            get
            {
                var factor = (Width - 20)/(Maximum - Minimum);
                var right = factor*(UpperValue - Minimum) - 10;
                return right;
            }
        }

        /// <summary>
        /// Gets or sets the Selected Range margin.
        /// </summary>
        public Thickness SelectedRangeMarginValue
        {
            get { return (Thickness) GetValue(SelectedRangeMarginProperty); }
            set { SetValue(SelectedRangeMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets Selected range width property.
        /// </summary>
        public double SelectedRangeWidth
        {
            get { return (double) GetValue(SelectedRangeWidthProperty); }
            set { SetValue(SelectedRangeWidthProperty, value); }
        }
    }
}
