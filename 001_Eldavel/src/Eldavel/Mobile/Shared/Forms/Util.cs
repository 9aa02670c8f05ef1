/*
 * Holds one settable, process-wide IMenuNavigation reference.
 */
using Eldavel.Mobile.Shared.Forms.Interfaces;

namespace Eldavel.Mobile.Shared.Forms
{
    public static class Util
    {
        public static IMenuNavigation ImenuNavigation { get; set; }
    }
}
