/*
 * DatePicker subclass adding two one-way bindable properties: an image string defaulting to empty
 * and an int size defaulting to zero.
 */
using Xamarin.Forms;

namespace LIMS.CustomClasses
{
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// The literal name must match the DatePickerImage property so XAML bindings find it.
        /// </summary>
        public static readonly BindableProperty DatePickerImageProperty =
        BindableProperty.Create("DatePickerImage", typeof(string), typeof(CustomDatePicker), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty DatePickerSizeProperty =
        BindableProperty.Create("DatePickerSize", typeof(int), typeof(CustomDatePicker), 0, BindingMode.OneWay);

        /// <summary>
        /// Wrappers store values through the bindable properties, so bindings and styles can set
        /// them.
        /// </summary>
        public string DatePickerImage
        {
            get { return (string)GetValue(DatePickerImageProperty); }
            set { SetValue(DatePickerImageProperty, value); }
        }

        public int DatePickerSize
        {
            get { return (int)GetValue(DatePickerSizeProperty); }
            set { SetValue(DatePickerSizeProperty, value); }
        }
    }
}
