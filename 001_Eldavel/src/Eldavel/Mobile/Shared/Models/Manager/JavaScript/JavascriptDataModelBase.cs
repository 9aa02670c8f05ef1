/*
 * Models a message that has a numeric function type under the JSON key functiontype; the generic
 * subclass adds a typed Data payload.
 */
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
	public class JavascriptDataModelBase
	{		
		[JsonProperty(PropertyName = "functiontype")]
		public int Functiontype { get; set; }		
	}

	public class JavascriptDataModelBase<T> : JavascriptDataModelBase
	{		
		public T Data { get; set; }
	}
}
