/*
 * Android's ILoggerException for DependencyService, which passes each error report, with its sync
 * and handled flags, unchanged to the shared Logger.LogException.
 */
using System;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using LIMS.Droid.DependencyClasses;
using Xamarin.Forms;

[assembly: Dependency(typeof(LoggerException))]
namespace LIMS.Droid.DependencyClasses
{
    public class LoggerException : ILoggerException
    {
        public void LogErrors(string className, string methodName, string message, Exception ex, string stackTrace, bool isSync = true, bool isHandled = false)
        {
            Logger.LogException(className, methodName, message, ex, stackTrace, isSync, isHandled);
        }
    }
}
