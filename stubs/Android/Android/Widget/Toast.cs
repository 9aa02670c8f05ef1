// Stand-in for Android.Widget.Toast (Mono.Android): a shown toast becomes the line "Toast: <text>" in DeviceLog.
using Android.Content;
using Android.Runtime;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => DeviceLog.Add("Toast: " + Text);
    }
}
