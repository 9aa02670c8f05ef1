/*
 * A Label subclass that adds two bindable properties, a corner radius and a background colour, so
 * they can be set in code, styles or bindings. The class only stores these values and applies no
 * drawing of its own.
 */
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms
{
    public class CustomRoundLabel : Label
    {
        /// <summary>
        /// Defaults to a radius of 12.0 when not set.
        /// </summary>
        public static readonly BindableProperty CurvedCornerRadiusProperty = BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(CustomRoundLabel), 12.0);

        public double CurvedCornerRadius
        {
            get { return (double)GetValue(CurvedCornerRadiusProperty); }
            set { SetValue(CurvedCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Defaults to Color.Default when not set.
        /// </summary>
        public static readonly BindableProperty CurvedBackgroundColorProperty = BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(CustomRoundLabel), Color.Default);

        public Color CurvedBackgroundColor
        {
            get { return (Color)GetValue(CurvedBackgroundColorProperty); }
            set { SetValue(CurvedBackgroundColorProperty, value); }
        }
    }
}
