// Namespaces that files of the shared library import but that hold nothing of their own.
namespace Eldavel.Mobile.Shared.Api.Settings
{
}

namespace Eldavel.Mobile.Shared.Utilities
{
}
