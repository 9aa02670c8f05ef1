/*
 * Reads reference lists, reject reasons and contact types, and checks connectivity. All calls are
 * GETs against the default API server, because none passes a server argument.
 */
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api
{
	public static class SystemService
	{
		#region WebAPI methods

		private const string WEBMETHOD_REJECTREASONS = @"api/system/rejectreasons";
		private const string WEBMETHOD_CONTACTTYPES = @"api/system/contacttypes";
		private const string WEBMETHOD_CANCONNECT = "api/system/canconnect";

		#endregion

		#region WebAPI calls

		public static async Task<ServiceResponse<IEnumerable<RejectReason>>> GetRejectReasonsAsync()
		{
			var serviceResponse = await RESTService.CallAsync<IEnumerable<RejectReason>>(RequestType.GET, WEBMETHOD_REJECTREASONS);
			return serviceResponse;
		}
		
		public static async Task<ServiceResponse<IEnumerable<ContactType>>> GetContactTypesAsync()
		{
			var serviceResponse = await RESTService.CallAsync<IEnumerable<ContactType>>(RequestType.GET, WEBMETHOD_CONTACTTYPES);
			return serviceResponse;
		}
		
		/// <summary>
		/// Success false and Result true mean different things. Callers should check both before
		/// treating the server as reachable.
		/// </summary>
		public static async Task<ServiceResponse<bool>> GetCanConnectAsync()
		{
			var serviceResponse = await RESTService.CallAsync<bool>(RequestType.GET, WEBMETHOD_CANCONNECT);
			return serviceResponse;
		}

		#endregion
	}
}
