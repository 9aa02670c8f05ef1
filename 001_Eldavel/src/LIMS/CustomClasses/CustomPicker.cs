/*
 * Picker subclass adding two one-way bindable properties: an image string defaulting to empty and
 * an int size defaulting to zero.
 */
using Xamarin.Forms;

namespace LIMS.CustomClasses
{
    public class CustomPicker : Picker
    {
        /// <summary>
        /// The literal name must match the PickerImage property so XAML bindings find it.
        /// </summary>
        public static readonly BindableProperty PickerImageProperty =
       BindableProperty.Create("PickerImage", typeof(string), typeof(CustomPicker), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty PickerSizeProperty =
        BindableProperty.Create("PickerSize", typeof(int), typeof(CustomPicker), 0, BindingMode.OneWay);

        /// <summary>
        /// Wrappers store values through the bindable properties, so bindings and styles can set
        /// them.
        /// </summary>
        public string PickerImage
        {
            get { return (string)GetValue(PickerImageProperty); }
            set { SetValue(PickerImageProperty, value); }
        }

        public int PickerSize
        {
            get { return (int)GetValue(PickerSizeProperty); }
            set { SetValue(PickerSizeProperty, value); }
        }
    }
}
