using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Droid.DependencyClasses;
using Xamarin.Forms;

[assembly: Dependency(typeof(InitializationService))]
namespace LIMS.Droid.DependencyClasses
{
    /// <summary>
    /// IInitialization is the running activity; DependencyService builds this class, which hands
    /// each call to it.
    /// </summary>
    public class InitializationService : IInitialization
    {
        public void Init()
        {
            MainActivity.Instance.Init();
        }

        public Task<bool> ClearDownAsync()
        {
            return MainActivity.Instance.ClearDownAsync();
        }
    }
}
