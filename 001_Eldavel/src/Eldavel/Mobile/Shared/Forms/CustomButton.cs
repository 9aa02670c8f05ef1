/*
 * Defines a Button subclass that adds no members of its own.
 */
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
        }
    }
}
