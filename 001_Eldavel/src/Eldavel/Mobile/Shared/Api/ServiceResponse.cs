/*
 * Carries the outcome of one REST call: the HTTP status as a number and as an enum, a success
 * flag, a server error code, the typed result, a message and any caught exception. It can print
 * itself as JSON-like text. It also converts to an object-typed response, so services with
 * different result types can share one signature.
 */
using System;
using System.Net;

namespace Eldavel.Mobile.Shared.Api
{
    public class ServiceResponse<T>
    {
        #region Properties
        public int HttpStatusCode { get; set; }
        public HttpStatusCode HttpStatus { get; set; }
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public T Result { get; set; }
        public string Message { get; set; }
        public Exception Error { get; set; }
        #endregion Properties

        #region Overrides

        public override string ToString()
        {
            // Doubled braces are literal braces for string.Format. A null Result or Error leaves
            // its slot empty.
            string response = "{{ \"HttpStatusCode\":{0},\"HttpStatus\":{1},\"Success\":{2},\"ErrorCode\":{3},\"Message\":\"{4}\",\"Result\":{5},\"Error\":\"{6}\" }}";
            return string.Format(response, HttpStatusCode, HttpStatus, Success, ErrorCode, Message, Result?.ToString(), Error?.Message);
        }

        /// <summary>
        /// Copies every field, and a value-type Result such as bool or int is boxed.
        /// </summary>
        public static implicit operator ServiceResponse<object>(ServiceResponse<T> x)
        {
            return new ServiceResponse<object>
            {
                Error = x.Error,
                ErrorCode = x.ErrorCode,
                HttpStatus = x.HttpStatus,
                HttpStatusCode = x.HttpStatusCode,
                Message = x.Message,
                Success = x.Success,
                Result = x.Result
            };
        }
        #endregion Overrides
    }
}
