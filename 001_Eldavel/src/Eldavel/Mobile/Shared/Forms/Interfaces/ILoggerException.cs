/*
 * Platform hook that records an exception with its class, method and stack trace.
 */
using System;

namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface ILoggerException
    {
        void LogErrors(string className, string methodName, string message, Exception ex, string stackTrace, bool isSync = true, bool isHandled = false);
    }
}
