/*
 * Requests a password-reset email, using the LIMS registration route when AppSettings.App is LIMS
 * and the general route otherwise.
 */
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api
{
	public static class RegistrationService
	{
		#region	WebAPI methods

		private const string WEBMETHOD_REGISTERPASSWORDRESET = @"api/registration/registerpasswordreset/{0}";
		private const string WEBMETHOD_LIMSREGISTERPASSWORDRESET = @"api/registrationlims/limsregisterpasswordreset/{0}";

		#endregion

		#region WebAPI calls

		public static async Task<ServiceResponse<bool>> ForgottenPasswordAsync(string email)
		{
			ServiceResponse<bool> serviceResponse;
			if (AppSettings.App == Apps.LIMS)
			{
				// The email goes into the path through String.Format and is not encoded by this
				// method.
				serviceResponse = await RESTService.CallAsync<bool>(RequestType.POST, String.Format(WEBMETHOD_LIMSREGISTERPASSWORDRESET, email));
			}
			else
			{
				serviceResponse = await RESTService.CallAsync<bool>(RequestType.POST, String.Format(WEBMETHOD_REGISTERPASSWORDRESET, email));
			}
			return serviceResponse;
		}

		#endregion
	}
}
