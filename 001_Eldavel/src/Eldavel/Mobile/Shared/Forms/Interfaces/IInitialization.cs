using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// The platform's start-up: Init builds the app's configuration, ClearDownAsync signs out and
    /// clears the local data.
    /// </summary>
    public interface IInitialization
    {
        void Init();
        Task<bool> ClearDownAsync();
    }
}
