// WebViewPage imports this namespace; none of the types it uses is declared here.
namespace Eldavel.Mobile.Shared.Forms.Helpers.WebviewHelpers
{
}
