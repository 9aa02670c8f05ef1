/*
 * TimePicker subclass adding two one-way bindable properties: an image string defaulting to empty
 * and an int size defaulting to zero.
 */
using Xamarin.Forms;

namespace LIMS.CustomClasses
{
    public class CustomTimePicker : TimePicker
    {
        /// <summary>
        /// The literal name must match the TimePickerImage property so XAML bindings find it.
        /// </summary>
        public static readonly BindableProperty TimePickerImageProperty =
       BindableProperty.Create("TimePickerImage", typeof(string), typeof(CustomTimePicker), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty TimePickerSizeProperty =
        BindableProperty.Create("TimePickerSize", typeof(int), typeof(CustomTimePicker), 0, BindingMode.OneWay);

        /// <summary>
        /// Wrappers store values through the bindable properties, so bindings and styles can set
        /// them.
        /// </summary>
        public string TimePickerImage
        {
            get { return (string)GetValue(TimePickerImageProperty); }
            set { SetValue(TimePickerImageProperty, value); }
        }

        public int TimePickerSize
        {
            get { return (int)GetValue(TimePickerSizeProperty); }
            set { SetValue(TimePickerSizeProperty, value); }
        }

    }
}
