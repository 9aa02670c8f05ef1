/*
 * Editor subclass with no added members, usable as its own type.
 */
using Xamarin.Forms;

namespace LIMS.CustomClasses
{
    public class CustomEditor : Editor
    {
    }
}
