/*
 * Base for view models; raises PropertyChanged for the name given or, when none is given, for the
 * calling member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called with no argument inside a property setter, the compiler supplies that property's
        /// name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
