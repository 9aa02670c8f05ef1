/*
 * Four environment names; their values run 0 to 3 as declared.
 */
namespace Eldavel.Mobile.Shared.Environment
{
    public enum EnvironmentName
    {
        DEV,
        DT,
        QA,
        LIVE
    }
}
