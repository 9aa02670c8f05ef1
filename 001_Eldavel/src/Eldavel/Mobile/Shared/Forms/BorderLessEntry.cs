/*
 * Defines an Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms
{
    public class BorderLessEntry : Entry
    {
        public BorderLessEntry()
        {
        }
    }
}
